// Stand-in for the GUI animator asset's GAui component: MoveIn shows its object, MoveOut hides it.
using UnityEngine;

public class GAui : MonoBehaviour
{
    public void MoveIn()
    {
        gameObject.SetActive(true);
    }

    public void MoveOut()
    {
        gameObject.SetActive(false);
    }
}
