using System;
using UnityEngine;

/// <summary>
/// A in game purchase item that can be used to access IAP functions.
/// To access a IAPItem your class must inherit from PTIAPItem
/// and implement the functions Purchased() and ExpireIAP().
/// Expiring IAP's may also overide Load() and Save() if they want to save
/// addition data between game sessions
/// Disabling e.g. buttons depending on a purchase can be done by
/// overiding IsAvailable()
/// The following propeties must be defined.
///     string StoreConnectID - the Identifier of the in app purchase.
/// The following properties may be defined
///     bool Consumable - If set to true allows the user to purchase this item multiple times
///                         e.g. unlock a level once then multiple time repeatables ( completed levels still counts as completed )
///     bool InGamePurchase - If set to true the purchase is handled by the game and not the device store
///     bool UnlockedAtFirstPlay - If set to true item will be immediatly unlocked
///     bool UnlockedByGame - If the item can be unlocked by your game only.
///     bool Expires - If this IAP item expires after time.
///     int ExpiryDuration - If expires set for how long.
/// </summary>
public abstract class PTIAPItem
{
    /// <summary>
    /// Set to true when the item is obtained.
    /// Can be used to test if the item has been purchased or not.
    /// Save this in your member Save() function.
    /// </summary>
    bool PreviouslyPurchased = false;

    /// <summary>
    /// Helper class deriving from PTIAPItem
    /// will be able to access this to determine if the item
    /// should be locked by default.
    /// </summary>
    protected bool LockedByGame = true;

    /// <summary>
    /// True if expired.
    /// </summary>
    protected bool Expired = false;

    /// <summary>
    /// Time the item expires. UTC DateTime.
    /// </summary>
    private DateTime ExpiryTime = DateTime.Now;

    /// <summary>
    /// If true the item has expired this frame only.
    /// </summary>
    bool JustExpired = false;

    /// <summary>
    /// Rercord the reciept for consumabl IAP's so they can be fulfilled server side
    /// </summary>
    string LastTransactionReceipt = null;

    /// <summary>
    /// Rercord the id for consumabl IAP's so they can be fulfilled server side
    /// </summary>
    string LastTransactionId = null;

    /// <summary>
    /// Rercord the signature for consumabl IAP's so they can be fulfilled server side
    /// </summary>
    string LastTransactionReceiptSignature = null;

    /// <summary>
    /// Identifier the item identifier on the app store
    /// </summary>
    public string StoreConnectID = null;

    /// <summary>
    /// Can this item be purchased multiple times.
    /// </summary>
    public bool Consumable = false;

    /// <summary>
    /// Does this item enabled at first play.
    /// </summary>
    public bool UnlockedAtFirstPlay = false;

    /// <summary>
    /// Is this item enabled by the game
    /// </summary>
    public bool UnlockedByGame = false;

    /// <summary>
    /// Does this item expires.
    /// </summary>
    public bool Expires = false;

    /// <summary>
    /// Is this item a in game purchase
    /// If true this item won't show up in the store
    /// </summary>
    public bool InGamePurchase = false;

    /// <summary>
    /// If it expires, how long will it last.
    /// </summary>
    public int ExpiryDuration = 0;

    /// <summary>
    /// Run when a purchase of this item has been made
    /// </summary>
    public abstract void Purchased();

    /// <summary>
    /// Derviced item should use this to load any custom data it needs
    /// after the item data has been loaded.
    /// </summary>
    /// <param name="kvs"></param>
    abstract protected void Load(PTKeyValueStore kvs);

    /// <summary>
    /// Derviced item should use this to save any custom data it needs
    /// between game sessions, will be stored last.
    /// </summary>
    /// <param name="kvs"></param>
    abstract protected void Save(PTKeyValueStore kvs);

    /// <summary>
    /// Default Ctor
    /// </summary>
    public PTIAPItem()
    {
        // These members may be set and used by the inherited classes
        StoreConnectID = null;
        Consumable = false;
        UnlockedAtFirstPlay = false;
        UnlockedByGame = false;
        Expires = false;
        ExpiryDuration = 0;

        // An item starts unpurchased and locked by the game. The lock only matters when
        // UnlockedByGame is set (see IsLocked), and LoadIAPData replaces both values from saved
        // data.
        PreviouslyPurchased = false;
        LockedByGame = true;
        Expired = false;
        JustExpired = false;

        ExpiryTime = DateTime.Now;

        LastTransactionReceipt = null;
        LastTransactionId = null;
    }

    /// <summary>
    /// RemoveUnsupportedCurrencySymbols strips these characters from the store's formatted price.
    /// When a string holds more than one of them, array order decides which one is removed.
    /// </summary>
    static private char[] m_unsupportedCurrencySymbols = { '¥', '₹', '₱', '₩', '₭', '₡', '₣', '₦', '₮', '₴', '฿', '₺' };

    /// <summary>
    /// CheckHasExpired calls this when the expiry time passes. PTIAPs.Load also calls it for items
    /// whose HasJustExpired is true after loading.
    /// </summary>
    public abstract void ExpireIAP();

    /// <summary>
    /// Dump out member contents
    /// </summary>
    /// <param name="Log"></param>
    virtual public void Dump(TalroLor Log)
    {
        if (IsOnTheStore())
        {
        }
    }

    /// <summary>
    /// True if this item has ever been purchased
    /// </summary>
    /// <returns></returns>
    public bool HasBeenPurchased()
    {
        return PreviouslyPurchased;
    }

    /// <summary>
    /// Returns false if the item is renewable and has been already purchased.
    /// </summary>
    /// <returns></returns>
    public bool CouldBePurchased()
    {
        // Consumables can always be bought again. Anything else can be bought only until the first
        // award sets PreviouslyPurchased.
        return Consumable || (!Consumable && !PreviouslyPurchased);
    }

    /// <summary>
    /// Return the transaction receipt for a consumble IAP
    /// </summary>
    public string TransactionReceipt { get { return LastTransactionReceipt; } set { LastTransactionReceipt = value; } }

    /// <summary>
    /// Return the transaction receipt signature for a consumble IAP
    /// </summary>
    public string TransactionReceiptSignature { get { return LastTransactionReceiptSignature; } set { LastTransactionReceiptSignature = value; } }


    /// <summary>
    /// Return the transaction ID for a consumble IAP
    /// </summary>
    public string TransactionID { get { return LastTransactionId; } set { LastTransactionId = value; } }

    /// <summary>
    /// Return true if this is on the store.
    /// </summary>
    public bool IsOnTheStore()
    {
        // A null title means the store holds no data for this ID. Every item therefore counts as
        // off the store until product data arrives.
        return GetProductTitle() != null;
    }

    /// <summary>
    /// Return true if this item is locked.
    /// Doesn't take into account other conditions that will prevent
    /// the item been displayed.
    /// </summary>
    public bool IsLocked()
    {
        // LockedByGame alone locks nothing. With UnlockedByGame false the item is never locked,
        // whatever LockedByGame holds.
        return UnlockedByGame && LockedByGame;
    }

    /// <summary>
    /// Use in game logic to unlock this item.
    /// </summary>
    public void Unlock()
    {
        // Only a locked item that can still be bought is unlocked. IsLocked is false afterwards,
        // so repeated calls leave the expiry time alone.
        if (IsLocked() && CouldBePurchased())
        {
            LockedByGame = false;

            // The expiry window starts at unlock and ExpiryDuration counts hours. For example, 24
            // from 10:00 UTC gives 10:00 UTC the next day.
            if (Expires)
            {
                // Record the new expiry time.
                ExpiryTime = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);
            }
        }
    }

    /// <summary>
    /// Should be called by PTIAPs::InitialiseIAPs
    /// </summary>
    public void InitExpiryTime()
    {
        // PTIAPs.InitialiseIAPs runs this before any saved data is loaded, so a stored expiry read
        // by LoadIAPData takes its place.
        if (UnlockedAtFirstPlay && Expires)
        {
            // Record the first expiry time.
            ExpiryTime = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);
        }
    }


    /// <summary>
    /// Return wether the item has expired.
    /// </summary>
    /// <returns></returns>
    public bool HasExpired()
    {
        // Items without Expires never report as expired, whatever Expired holds.
        return Expires && Expired;
    }

    /// <summary>
    /// Marks the item as expired once the expiry time has passed.
    /// </summary>
    public void CheckHasExpired()
    {
        // The !Expired guard makes ExpireIAP and JustExpired fire once per expiry. Only the
        // constructor and LoadIAPData set Expired again.
        if (!Expired && ExpiryTime <= PTAntiCheatTime.GetDeviceDateTimeUTC())
        {
            Expired = true;
            JustExpired = true;
            ExpireIAP();
        }
    }

    /// <summary>
    /// Will only return true on the first call after
    /// the item has expired.
    /// </summary>
    /// <returns></returns>
    public bool HasJustExpired()
    {
        // Reading clears the flag, so only the first caller after an expiry sees true.
        bool Result = JustExpired;
        JustExpired = false;
        return Result;
    }

    /// <summary>
    /// Returns true if this item is available for purchase.
    /// It's on the store, unlocked, not expired and can be purchased.
    /// </summary>
    /// <returns></returns>
    virtual public bool IsAvailable()
    {
        if (!IsOnTheStore()) return false;
        if (IsLocked()) return false;
        if (HasExpired()) return false;
        return CouldBePurchased();
    }

    /// <summary>
    /// Return the title string provided by the store.
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetProductTitle()
    {
        return PTStoreManager.GetInstance().GetProductTitle(StoreConnectID);
    }

    /// <summary>
    /// Return the description string provided by the store.
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetProductDescription()
    {
        return PTStoreManager.GetInstance().GetProductDescription(StoreConnectID);
    }

    /// <summary>
    /// Return the price string from the store.
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetProductPriceStr()
    {
        return PTStoreManager.GetInstance().GetProductPrice(StoreConnectID);
    }

    /// <summary>
    /// Return the price of this item.
    /// This is unsafe there is no contraints or language information
    /// attached to the price.
    /// </summary>
    /// <returns></returns>
    virtual public float GetProductPrice()
    {
        // float.Parse uses the current culture. It throws when the price string is null, which the
        // store returns before product data arrives, or when the string holds anything other than
        // a number in that culture's format.
        float price = float.Parse(GetProductPriceStr());
        return price;
    }

    /// <summary>
    /// Return the ISO 4217 formatted three-letter currency code e.g "USD"
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetCurrencyCode()
    {
        return PTStoreManager.GetInstance().GetProductCurrencyCode(StoreConnectID);
    }

    /// <summary>
    /// Return the currency symbol string from the store.
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetCurrencySymbol()
    {
        return PTStoreManager.GetInstance().GetProductCurrencySymbol(StoreConnectID);
    }

    /// <summary>
    /// Return the expiry time as a DateTime.
    /// </summary>
    /// <returns></returns>
    public DateTime GetExpiryTime()
    {
        return ExpiryTime;
    }

    static private string RemoveUnsupportedCurrencySymbols(string formattedString)
    {
        string s = formattedString;

        // Only the first listed symbol found is removed, and only its first occurrence. The rest
        // of the string, spaces included, stays, so "₹ 85.00" becomes " 85.00".
        foreach (var c in m_unsupportedCurrencySymbols)
        {
            if (formattedString.Contains(c.ToString()))
            {
                string symbol = c.ToString();
                var startIndex = formattedString.IndexOf(symbol);
                s = formattedString.Remove(startIndex, symbol.Length);
                return s;
            }
        }

        return s;
    }

    /// <summary>
    /// Return the formatted price string from the store.
    /// Don't cache this as it will update when the store has
    /// finished receiving the data.
    /// </summary>
    /// <returns></returns>
    virtual public string GetProductFormattedPrice()
    {
        string formattedString = PTStoreManager.GetInstance().GetProductFormattedPrice(StoreConnectID);

        // A null price (no store data yet) is passed through unchanged.
        if (formattedString != null)
        {
            formattedString = RemoveUnsupportedCurrencySymbols(formattedString);
        }

        return formattedString;
    }

    /// <summary>
    /// Load this class data
    /// </summary>
    /// <param name="kvs"></param>
    public void LoadIAPData(PTKeyValueStore kvs)
    {
        // Keys are built from StoreConnectID, so items sharing an ID share saved state. The
        // LockedByGame key has no dot before the name. It must stay identical to the one in
        // SaveIAPData, or saved locks are lost.
        PreviouslyPurchased = kvs.GetBool("IAP." + StoreConnectID + ".PreviouslyPurchased", false);
        LockedByGame = kvs.GetBool("IAP." + StoreConnectID + "LockedByGame", true);

        if (Expires)
        {
            Expired = kvs.GetBool("IAP." + StoreConnectID + ".Expired", false);

            // The stored expiry is read only for an item that is unexpired, unlocked and still
            // purchasable. Otherwise the time set by InitExpiryTime, Unlock or the constructor
            // stays.
            if (!Expired && !IsLocked() && CouldBePurchased())
            {
                string DateTimeStr = kvs.GetString("IAP." + StoreConnectID + ".ExpiryTime", string.Empty);

                // With no stored expiry (nothing saved yet), the one set at first play or unlock stands.
                if (DateTimeStr != string.Empty)
                {
                    // SaveIAPData writes ExpiryTime.Ticks as a decimal string, and Convert.ToInt64
                    // throws on anything else. FromBinary on a plain tick count gives back the
                    // same ticks with an unspecified kind.
                    long n = Convert.ToInt64(DateTimeStr);

                    ExpiryTime = DateTime.FromBinary(n);

                    // Use the stored expiry and see if we've expired.
                    CheckHasExpired();

                    // Take the smaller of the two expiry times.
                    // A stored expiry beyond a full duration from now means the device time was compromised.
                    DateTime AntiCheatedExpiryDate = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);

                    // Example with ExpiryDuration 24: a stored expiry 72 hours ahead is cut to 24
                    // hours from now. The expiry check above has already run on the stored value.
                    if (ExpiryTime > AntiCheatedExpiryDate)
                    {
                        ExpiryTime = AntiCheatedExpiryDate;
                    }
                }
            }
        }

        // Derived data loads after the base fields, so Load overrides can rely on them.
        Load(kvs);
    }

    /// <summary>
    /// Save this class data
    /// </summary>
    /// <param name="kvs"></param>
    public void SaveIAPData(PTKeyValueStore kvs)
    {
        kvs.SetBool("IAP." + StoreConnectID + ".PreviouslyPurchased", PreviouslyPurchased);
        kvs.SetBool("IAP." + StoreConnectID + "LockedByGame", LockedByGame);
        // Expired and ExpiryTime are written for every item, expiring or not. LoadIAPData reads
        // them back only when Expires is set.
        kvs.SetBool("IAP." + StoreConnectID + ".Expired", Expired);

        kvs.SetString("IAP." + StoreConnectID + ".ExpiryTime", ExpiryTime.Ticks.ToString());

        // Derived data is written after the base fields.
        Save(kvs);
    }

    /// <summary>
    /// To be called by PTIAPs only.
    /// </summary>
    public void AwardIAPContent()
    {
        if (CouldBePurchased())
        {
            // PreviouslyPurchased is set before Purchased runs, so the override sees
            // HasBeenPurchased as true. An already bought non-consumable is skipped, so Purchased
            // never runs twice for it.
            PreviouslyPurchased = true;
            Purchased();
        }
    }
}
