/*
 * Runs an in-app purchase screen. BuyProduct starts a purchase if billing is available and the
 * item isn't already owned. Otherwise it starts billing initialization, and the user must pick the
 * product again once connected. Each result handler is added just before its request and removes
 * itself when called, so each subscription serves one request. A successful purchase is mapped by
 * product id to a tip count and credited through TipsControl.BuyTips. Awake fills the price labels
 * from the loaded product list and works out the pack discount badges.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour {
	public Sprite appleAdsButton;
	public Text txt10Tips, txt50Tips, txt100Tips, txtNoAds, txt50PackDiscount, txt100PackDiscount;
	public GameObject img50PackDiscount, img100PackDiscount;
	public Button bNoAds;

	public void BuyProduct(string item)
	{
        if (UM_InAppPurchaseManager.instance.IsPurchasingAvailable)
        {
            if (!UM_InAppPurchaseManager.instance .IsProductPurchased (item)) {
                // The handler is subscribed before Purchase is called, so the finished event is
                // caught even if it fires straight away.
                UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
                UM_InAppPurchaseManager.instance.Purchase (item);
			} else {
				UM_NotificationController.instance.ShowNotificationPoup("This item is already purchased","This item is already purchased");
			}
		} else {
			UM_NotificationController.instance.ShowNotificationPoup("Please wait","Shop is not available. Trying to connect ...");
			// Connecting does not resume the purchase; the connect handler only reports the
			// outcome and asks the user to choose the product again.
			UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
			UM_InAppPurchaseManager.instance.Init();
		}
	}

	void RestorePurchases()
	{
		UM_InAppPurchaseManager.instance.RestorePurchases();
	}

	private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) {
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
		if(result.isSuccess) {
			UM_NotificationController.instance.ShowNotificationPoup("Success", "Successfully connected to shop. Please select product again.");
		} else {
			UM_NotificationController.instance.ShowNotificationPoup("Fail", "Failed to connect. Please try again later.");
			Debug.Log("Failed to connect: " + result.message);
		}
	}

	private void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) {
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;
		if(result.isSuccess) {
			// An id that no case matches leaves the count at 0, so nothing is credited but the
			// success popup still reads "0 tips added.".
			int numberOfTips = 0;
            switch (result.product.id)
            {
                case "5_tips":
                    numberOfTips = 5;
                    break;
                case "20_tips":
                    numberOfTips = 20;
                    break;
                case "10_tips":
					numberOfTips = 10;
					break;
				case "50_tips":
					numberOfTips = 50;
					break;
				case "100_tips":
					numberOfTips = 100;
					break;
				case "no_ads":
					// The no-ads product also grants 5 tips, turns off the profile's ad flag, and
					// removes the banner only when a positive bannerId is stored.
					numberOfTips = 5;
					Profile.profile.showAds = false;
					if(Profile.profile.bannerId > 0)
						UM_AdManager.instance.DestroyBanner(Profile.profile.bannerId);
					break;
			}
			TipsControl.BuyTips(numberOfTips);
			UM_NotificationController.instance.ShowNotificationPoup("Product purchased successfully", numberOfTips + " tips added.");
			Debug.Log("Product " + result.product.id + " purchase Success");
		} else {
			UM_NotificationController.instance.ShowNotificationPoup("Purchase failed", "Purchase failed.");
			Debug.Log("Product " + result.product.id + " purchase Failed");
		}
	}

	void Awake() {
		// On iPhone the no-ads button is disabled and shown with the appleAdsButton sprite
		// instead.
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			bNoAds.enabled = false;
			bNoAds.image.sprite = appleAdsButton;
		}
		// Change product prices to valid ones
		if(UM_InAppPurchaseManager.instance.IsInited) {
			// Only runs when the purchase manager is already initialized; otherwise the labels
			// keep the text they have in the scene.
			double price10Tips = 0;
			double price50Tips = 0;
			double price100Tips = 0;

			foreach(UM_InAppProduct item in UM_InAppPurchaseManager.instance.InAppProducts) {
				switch(item.id) {
					case "10_tips":
						txt10Tips.text = item.Price;
						// Android reports prices in micros, so dividing by 1,000,000 gives
						// currency units, e.g. 990000 micros becomes 0.99.
						if(Application.platform == RuntimePlatform.Android)
							price10Tips = System.Convert.ToDouble(item.AndroidTemplate.priceAmountMicros) / 1000000;
						else if(Application.platform == RuntimePlatform.IPhonePlayer)
							price10Tips = System.Convert.ToDouble(item.IOSTemplate.price);
						break;
					case "50_tips":
						txt50Tips.text = item.Price;
						if(Application.platform == RuntimePlatform.Android) {
							price50Tips = System.Convert.ToDouble(item.AndroidTemplate.priceAmountMicros) / 1000000;
						} else if(Application.platform == RuntimePlatform.IPhonePlayer)
							price50Tips = System.Convert.ToDouble(item.IOSTemplate.price);
						break;
					case "100_tips":
						txt100Tips.text = item.Price;
						if(Application.platform == RuntimePlatform.Android) {
							price100Tips = System.Convert.ToDouble(item.AndroidTemplate.priceAmountMicros) / 1000000;
						} else if(Application.platform == RuntimePlatform.IPhonePlayer)
							price100Tips = System.Convert.ToDouble(item.IOSTemplate.price);
						break;
					case "no_ads":
						txtNoAds.text = item.Price;
						break;
				}
			}
			// A known 10-tip price guards the divisions below. Example: prices 1.00, 4.00 and 7.00
			// give 1-4/5 = 0.2 and 1-7/10 = 0.3, shown as "Save 20%" and "Save 30%"; Ceiling
			// rounds any fraction of a percent up.
			if(price10Tips > 0) {
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
					txt50PackDiscount.text = "Save " + System.Math.Ceiling((1-(price50Tips / (5*price10Tips)))*100) + "%";
					txt100PackDiscount.text = "Save " + System.Math.Ceiling((1-(price100Tips / (10*price10Tips)))*100) + "%";
					img50PackDiscount.SetActive(true);
					img100PackDiscount.SetActive(true);
				}
			}
		}
    }
}
