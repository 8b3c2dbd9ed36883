/*
 * Deactivates its own GameObject _leftTime seconds after each enable, restarting the countdown on
 * every re-enable; the delay is built once in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour {
    public float _leftTime;
    WaitForSeconds falseDelay;
    private void Awake() {
        falseDelay = new WaitForSeconds(_leftTime);
    }
    void OnEnable() {
        StopCoroutine("Disable");
        StartCoroutine("Disable");
    }

    IEnumerator Disable() {
        yield return falseDelay;
        gameObject.SetActive(false);
    }
}
