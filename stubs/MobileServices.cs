// Stand-ins for the mobile services plug-in: billing (UM_InAppPurchaseManager), ads,
// notifications and share. Billing connects and lists the shop's catalogue but answers unpaid:
// nothing is owned and a purchase fails, unless a test's own call sets approvePurchases or owned.
// Ads, notifications and share print what they would show.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : class, new()
{
    static T current;

    public static T instance
    {
        get => current ??= new T();
        set => current = value;
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
    public string message;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
}

public class UM_InAppProduct
{
    public class Android { public long priceAmountMicros; }
    public class IOS { public float price; }

    public string id, Price;
    public Android AndroidTemplate;
    public IOS IOSTemplate;

    public UM_InAppProduct(string id, float price)
    {
        this.id = id;
        Price = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        AndroidTemplate = new Android { priceAmountMicros = (long)Math.Round(price * 1000000) };
        IOSTemplate = new IOS { price = price };
    }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    public bool IsInited, IsPurchasingAvailable;
    public bool approvePurchases;
    public readonly List<string> owned = new List<string>();
    public readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>
    {
        new UM_InAppProduct("5_tips", 0.49f), new UM_InAppProduct("10_tips", 0.99f), new UM_InAppProduct("20_tips", 1.79f),
        new UM_InAppProduct("50_tips", 3.99f), new UM_InAppProduct("100_tips", 6.99f), new UM_InAppProduct("no_ads", 1.99f),
    };

    public void Init()
    {
        IsInited = IsPurchasingAvailable = true;
        OnBillingConnectFinishedAction?.Invoke(new UM_BillingConnectionResult { isSuccess = true, message = "Connected" });
    }

    public bool IsProductPurchased(string id) => owned.Contains(id);

    public void Purchase(string id) =>
        OnPurchaseFlowFinishedAction?.Invoke(new UM_PurchaseResult { isSuccess = approvePurchases, product = InAppProducts.Find(p => p.id == id) });

    /// <summary>Nothing is owned here, so there is nothing to restore.</summary>
    public void RestorePurchases() { }
}

public class UM_AdManager : SA_Singleton<UM_AdManager>
{
    public bool IsInited;

    public void Init()
    {
        IsInited = true;
        Console.WriteLine("Ads: ready");
    }

    public void StartInterstitialAd() => Console.WriteLine("Ads: interstitial ad shown");

    public void DestroyBanner(int id) => Console.WriteLine("Ads: banner " + id + " removed");
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    public void ShowNotificationPoup(string title, string message) => Console.WriteLine("Notification: " + title + " - " + message);
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D image) => Console.WriteLine($"Share: media '{caption}' '{message}' {image?.name}");
    public static void FacebookShare(string message, Texture2D image) => Console.WriteLine($"Share: Facebook '{message}' {image?.name}");
    public static void TwitterShare(string message, Texture2D image) => Console.WriteLine($"Share: Twitter '{message}' {image?.name}");
}

public enum MNDialogResult { YES, NO }

/// <summary>Stand-in for the native dialog: prints the question and waits for the host's answer.</summary>
public class MobileNativeDialog
{
    public static MobileNativeDialog open;
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeDialog(string title, string message)
    {
        Console.WriteLine("Dialog: " + title + " - " + message + " (yes/no)");
        open = this;
    }

    public static void Answer(MNDialogResult result)
    {
        var dialog = open;
        open = null;
        dialog?.OnComplete?.Invoke(result);
    }
}
