// Stand-in for Plugin.InAppBilling (the store's billing service, not served here). It answers unpaid: it holds no
// purchase unless a test's own call puts one into Subscriptions.
namespace Plugin.InAppBilling;

public enum ItemType
{
    Subscription
}

public class InAppBillingPurchase
{
}

public class InAppBillingImplementation
{
    /// <summary>The store's record of the user's subscriptions; only tests fill it.</summary>
    public List<InAppBillingPurchase> Subscriptions { get; } = new();

    public Task<bool> ConnectAsync() => Task.FromResult(true);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Subscriptions.ToList());
    }
}

public static class CrossInAppBilling
{
    public static InAppBillingImplementation Current { get; } = new();
}
