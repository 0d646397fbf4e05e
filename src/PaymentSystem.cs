/*
 * Handles the in-app purchase of one full-version unlock through Unibill, and switches scene
 * objects on or off once the player owns it. Start subscribes to social-login and billing events,
 * then initialises the biller. When the biller is ready, a device that has not yet restored
 * transactions restores them; otherwise owned items are unlocked straight away. Completion and
 * restore callbacks both end in UnlockPurchasedItems. Completion and cancellation are passed on to
 * other scripts through the static events. IsFullVersionUnlocked is static, so other scripts can
 * check ownership without an instance.
 */
using UnityEngine;
using Unibill;
using UnityEngine.UI;

public class PaymentSystem : MonoBehaviour {
	/// <summary>
	/// Static events let other scripts react without a reference to this component. They are null
	/// when nobody has subscribed, so they are raised only after a null check.
	/// </summary>
	public static System.Action OnPurchaseCompletedEvent;
	public static System.Action OnPurchaseCancelledEvent;

	/// <summary>
	/// These Inspector-assigned lists are applied only when the unlock's purchase count is 1. Null
	/// arrays and null entries are skipped.
	/// </summary>
	public GameObject[] m_objectsToDisableOnPurchase;
	public GameObject[] m_objectsToEnableOnPurchase;
	public Button[] m_buttonsToEnableOnPurchase;

	/// <summary>
	/// This product id is looked up in the Unibill catalogue. If the lookup returns null,
	/// PurchaseFullVersion reports the id as invalid.
	/// </summary>
	public static string m_fullVersionUnlockName = "com.example.bacteria.full_version_unlock";

	void Start(){
		// A successful login runs initialisation again, so a later sign-in can still unlock owned
		// items once the biller is initialised.
		SocialIntegration.OnUserAuthenticated += OnUserAuthenticated;
		SocialIntegration.OnUserAuthenticationFailed += OnAuthenticationFailed;

		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnPurchaseRestored;
		Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;
		Unibiller.onPurchaseDeferred += OnPurchaseDeferred;
		Unibiller.onPurchaseCompleteEvent += OnPurchaseCompleted;

		// On the first call this only starts initialisation and returns. Unlocking then waits for
		// OnBillerReady.
		InitializeUnibiller ();
	}

	void OnDisable(){
		Unibiller.onBillerReady -= OnBillerReady;
		SocialIntegration.OnUserAuthenticated -= OnUserAuthenticated;
		SocialIntegration.OnUserAuthenticationFailed -= OnAuthenticationFailed;
	}

	void OnUserAuthenticated(UnityEngine.SocialPlatforms.ILocalUser user, bool wasAuthenticatedBefore){
		InitializeUnibiller ();
	}

	void OnAuthenticationFailed(){

	}

	/// <summary>
	/// If the biller is already initialised, owned items are applied at once instead of starting
	/// initialisation again.
	/// </summary>
	private void InitializeUnibiller(){
		if (!Unibiller.Initialised) {
			Unibiller.Initialise();
			return;
		}
		this.UnlockPurchasedItems ();
	}

	public void PurchaseFullVersion(){
		// Nothing happens unless the biller is initialised and DeviceSettings reports that
		// purchases were restored on this device.
		if (Unibiller.Initialised && DeviceSettings.PurchasesRestoredOnDevice()) {
			PopUpMessage.AddMessage ("Purchassing full version...");
			Debug.LogWarning ("Purchasing full version");
			var item = Unibiller.GetPurchasableItemById (m_fullVersionUnlockName);
			if(item != null){
				// A purchase count of zero means the unlock is not owned yet, so only then is a
				// purchase started, with an empty developer payload.
				if(Unibiller.GetPurchaseCount(item) == 0){
					Unibiller.initiatePurchase(m_fullVersionUnlockName, string.Empty);
				}else{
					PopUpMessage.AddMessage("Item already purchased");
				}
			}else{
				Debug.LogWarning(m_fullVersionUnlockName+" is not valid identifier");
				MessageBox.ShowMessage(MessageBox.MessageBoxButtons.OK, m_fullVersionUnlockName+"\n is not valid identifier");
			}	
		}
	}

	public void RestorePurchases(){
		// Initialisation is attempted first. The restore request is sent only if the biller
		// reports itself initialised afterwards.
		InitializeUnibiller ();
		if (Unibiller.Initialised) {
			PopUpMessage.AddMessage ("Restoring transactions...");
			Unibiller.restoreTransactions ();
		}else{
			PopUpMessage.AddMessage ("Unable to restore transactions...");
		}
	}

	/// <summary>
	/// The version counts as unlocked only when the purchase count is exactly 1. Before the biller
	/// is initialised the answer is false, so callers that check early at startup see a locked
	/// version.
	/// </summary>
	public static bool IsFullVersionUnlocked(){
		if (Unibiller.Initialised) {
			PurchasableItem item = Unibiller.GetPurchasableItemById (PaymentSystem.m_fullVersionUnlockName);
			return item != null && Unibiller.GetPurchaseCount (item) == 1;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Nothing changes unless the purchase count is exactly 1. Repeated calls just set the same
	/// active and interactable states again.
	/// </summary>
	public void UnlockPurchasedItems(){
		PurchasableItem item = Unibiller.GetPurchasableItemById (m_fullVersionUnlockName);
		if (item != null) {
			if(Unibiller.GetPurchaseCount(item) == 1){

				if(m_objectsToDisableOnPurchase != null){
					foreach(GameObject obj in m_objectsToDisableOnPurchase){
						if(obj != null){
							obj.SetActive(false);
						}
					}
				}

				if(m_objectsToEnableOnPurchase != null){
					foreach(GameObject obj in m_objectsToEnableOnPurchase){
						if(obj != null){
							obj.SetActive(true);
						}
					}
				}

				if(m_buttonsToEnableOnPurchase != null){
					foreach(Button btn in m_buttonsToEnableOnPurchase){
						if(btn != null){
							btn.interactable = true;
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// The state argument is not read. If restoration has not been recorded on this device, a
	/// restore is requested and its result arrives in OnPurchaseRestored; otherwise owned items are
	/// unlocked directly.
	/// </summary>
	private void OnBillerReady(UnibillState state){

		if (!DeviceSettings.PurchasesRestoredOnDevice ()) {
			Unibiller.restoreTransactions ();
		} else {
			this.UnlockPurchasedItems ();
		}
	}

	/// <summary>
	/// The event item is not inspected, so the message assumes the full version was the item
	/// bought.
	/// </summary>
	private void OnPurchaseCompleted(PurchaseEvent eventItem){
		PopUpMessage.AddMessage ("Full version unlocked!");
		this.UnlockPurchasedItems ();
		if (OnPurchaseCompletedEvent != null) {
			OnPurchaseCompletedEvent ();		
		}
	}

	/// <summary>
	/// Closes any open message box, such as one shown during the purchase, before notifying
	/// listeners.
	/// </summary>
	private void OnPurchaseCancelled(PurchasableItem item){
		MessageBox.Hide ();
		if (OnPurchaseCancelledEvent != null) {
			OnPurchaseCancelledEvent ();
		}
	}

	/// <summary>
	/// Stores the restore outcome through DeviceSettings, then unlocks whatever the biller now
	/// reports as owned.
	/// </summary>
	private void OnPurchaseRestored(bool success){
		DeviceSettings.SetPurchasesRestored (success);
		this.UnlockPurchasedItems ();
	}

	private void OnPurchaseFailed(PurchasableItem item){
		MessageBox.ShowMessage(MessageBox.MessageBoxButtons.OK, 
		                       "Purchase failed! \nCheck your internet connection\nor try again later");
	}

	private void OnPurchaseDeferred(PurchasableItem item){
		MessageBox.ShowMessage (MessageBox.MessageBoxButtons.OK, 
		                        "Purchase deffered.\nPurchase must be approved before continue.");
	}


}
