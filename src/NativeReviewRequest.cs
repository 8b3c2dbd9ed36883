/*
 * Exposes the iOS native store review prompt through one static call.
 */
using UnityEngine;

public class NativeReviewRequest {
 public NativeReviewRequest(){
  }

	public static void RequestReview()
	{
		UnityEngine.iOS.Device.RequestStoreReview();
	}
}
