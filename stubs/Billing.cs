// Stand-in for the app store's in-app billing: there is no store here, so a purchase, a reward or a restore always
// answers "not paid". Only a test's own call to SetPaidForTest makes it answer paid.
using System;

namespace Billing
{
    public static class Store
    {
        static bool paidForTest;

        public static void SetPaidForTest(bool paid)
        {
            paidForTest = paid;
        }

        /// <summary>Asks the store to buy productId; done receives whether it was paid.</summary>
        public static void Purchase(string productId, Action<bool> done)
        {
            done(paidForTest);
        }

        /// <summary>Asks the store for earlier purchases; done receives whether any was found.</summary>
        public static void Restore(Action<bool> done)
        {
            done(paidForTest);
        }
    }
}
