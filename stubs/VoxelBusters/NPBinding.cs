// Stand-in for VoxelBusters Cross-Platform Native Plugins: the platform's store, game services and
// push notifications can't be had here. NPBinding hands out the three services the game uses
// (each file says how its service answers); the game reaches it without a using, so it lies in
// the global namespace.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    static readonly Billing _billing = new Billing();
    static readonly GameServices _gameServices = new GameServices();
    static readonly NotificationService _notificationService = new NotificationService();

    public static Billing Billing { get { return _billing; } }

    public static GameServices GameServices { get { return _gameServices; } }

    public static NotificationService NotificationService { get { return _notificationService; } }
}

namespace VoxelBusters.NativePlugins
{
    /// <summary>The plugin's project settings; the host fills in the store's products.</summary>
    public static class NPSettings
    {
        static readonly BillingSettings _billing = new BillingSettings();

        public static BillingSettings Billing { get { return _billing; } }
    }

    public class BillingSettings
    {
        BillingProduct[] _products = new BillingProduct[0];

        public BillingProduct[] Products
        {
            get { return _products; }
            set { _products = value ?? new BillingProduct[0]; }
        }
    }
}
