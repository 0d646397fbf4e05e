// Stand-in for the Unibill app-store billing service: a store that takes no payment, so nothing is ever bought.
// Every purchase fails and a restore finds nothing; only a test may mark an item as owned (SetPurchaseCountForTest).
using System;
using System.Collections.Generic;

namespace Unibill
{
	public enum UnibillState
	{
		SUCCESS
	}

	public class PurchasableItem
	{
		public PurchasableItem(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
	}

	public class PurchaseEvent
	{
	}

	public static class Unibiller
	{
		// Cancelled, deferred and completed purchases never happen in a store that takes no payment.
#pragma warning disable 67
		public static event Action<UnibillState> onBillerReady;
		public static event Action<bool> onTransactionsRestored;
		public static event Action<PurchasableItem> onPurchaseCancelled;
		public static event Action<PurchasableItem> onPurchaseFailed;
		public static event Action<PurchasableItem> onPurchaseDeferred;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
#pragma warning restore 67

		private static readonly Dictionary<string, int> m_purchaseCounts = new Dictionary<string, int>();

		public static bool Initialised { get; private set; }

		public static void Initialise()
		{
			Initialised = true;
			if (onBillerReady != null)
				onBillerReady(UnibillState.SUCCESS);
		}

		public static PurchasableItem GetPurchasableItemById(string id)
		{
			return string.IsNullOrEmpty(id) ? null : new PurchasableItem(id);
		}

		public static int GetPurchaseCount(PurchasableItem item)
		{
			int count;
			m_purchaseCounts.TryGetValue(item.Id, out count);
			return count;
		}

		public static void initiatePurchase(string purchasableId, string developerPayload)
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(GetPurchasableItemById(purchasableId));
		}

		public static void restoreTransactions()
		{
			if (onTransactionsRestored != null)
				onTransactionsRestored(true);
		}

		// For tests only: marks an item as bought count times.
		public static void SetPurchaseCountForTest(string id, int count)
		{
			m_purchaseCounts[id] = count;
		}
	}
}
