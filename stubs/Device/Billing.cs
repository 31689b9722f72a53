// Stand-in for the store/billing service: answers unpaid; only a test's own Grant call makes a product owned.
using System.Collections.Generic;

namespace Device
{
    public static class Billing
    {
        static readonly HashSet<string> granted = new HashSet<string>();

        public static bool Owns(string productId)
        {
            return granted.Contains(productId);
        }

        // For tests only.
        public static void Grant(string productId)
        {
            granted.Add(productId);
        }
    }
}
