// Stand-in for the in-app purchase service (UnityEngine.Purchasing): a product is unpaid unless a
// test marks it paid. A purchase asked for an unpaid product fails and changes nothing.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        static HashSet<string> paid = new HashSet<string>();

        public string productId;
        public UnityEvent onPurchaseComplete = new UnityEvent();

        /// <summary>
        /// For tests only: the store takes the next payment for this product.
        /// </summary>
        internal static void MarkPaid(string product)
        {
            paid.Add(product);
        }

        public void Purchase()
        {
            if (paid.Remove(productId))
            {
                Engine.Report("store: " + productId + " paid");
                onPurchaseComplete.Invoke();
            }
            else
            {
                Engine.Report("store: " + productId + " unpaid");
            }
        }
    }
}
