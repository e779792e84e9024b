// Stand-in for the Ultimate Mobile in-app billing plug-in (UM_InAppPurchaseManager and its
// product and result types): plain, for running the game's scripts headless. Every purchase
// answers unpaid; only a test's own SimulatePurchase call makes one succeed.
using System;
using System.Collections.Generic;

public class UM_InAppProduct
{
    public string id;
    public string IOSId;
    public string AndroidId;
}

public class GooglePurchaseTemplate
{
    public string OriginalJson { get; internal set; }
}

public class IOSStoreKitResult
{
}

public class UM_PurchaseResult
{
    public bool isSuccess { get; internal set; }
    public GooglePurchaseTemplate Google_PurchaseInfo { get; internal set; }
    public IOSStoreKitResult IOS_PurchaseInfo { get; internal set; }
}

public class UM_InAppPurchaseManager
{
    static readonly UM_InAppPurchaseManager instance = new UM_InAppPurchaseManager();

    public static UM_InAppPurchaseManager Client { get { return instance; } }
    public static UM_InAppPurchaseManager Instance { get { return instance; } }
    public static List<UM_InAppProduct> InAppProducts { get; } = new List<UM_InAppProduct>();

    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public void Connect()
    {
    }

    // Unpaid: the store answers at once that the purchase did not go through.
    public void Purchase(string productId)
    {
        OnPurchaseFinished?.Invoke(new UM_PurchaseResult());
    }

    // For tests only: raises a successful purchase whose Google receipt is the given JSON
    // (e.g. {"productId":"...","purchaseToken":"..."}).
    public void SimulatePurchase(string originalJson)
    {
        OnPurchaseFinished?.Invoke(new UM_PurchaseResult
        {
            isSuccess = true,
            Google_PurchaseInfo = new GooglePurchaseTemplate { OriginalJson = originalJson }
        });
    }
}
