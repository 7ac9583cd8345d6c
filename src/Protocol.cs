/*
 * Data types for the server messages. pBase carries a user with ranking and friend lists, pIAP
 * carries purchase fields, pCoupon a coupon code with its result and rewards, and pCheckExist an
 * account lookup. Each message type extends BaseProtocol, which adds a version and an ID. pUser,
 * pFriend and pRanking are plain field holders nested inside them.
 */
using System.Collections.Generic;

/// <summary>
/// The game server's protocol: every message is one of these, sent and answered as JSON (fields by name).
/// </summary>
public class BaseProtocol
{
    public string Version;
    public string ID;
}

public class pBase : BaseProtocol
{
    public pUser User;
    public int RankingType;
    public List<pFriend> Friends;
    public List<pRanking> Ranking;
    public int UserIndex;
}

public class pUser
{
    /// <summary>
    /// Strings start empty rather than null, so a new user serializes with empty text fields.
    /// </summary>
    public string Name = string.Empty;
    public string UserID = string.Empty;
    public string Locale = string.Empty;
    public long Session;
    public string FacebookID = string.Empty;
    public string GoogleID = string.Empty;
    public double Money;
    public double HighScore;
    public int Gem;
    public int Roll;
    public int Fame;
    public string Data = string.Empty;
    public int LoginType;
}

public class pFriend
{
    public string UserID;
    public string FacebookID;

    /// <summary>
    /// A parameterless constructor alongside the two-argument one lets the type be created with no
    /// arguments.
    /// </summary>
    public pFriend() { }

    public pFriend(string id, string facebookId)
    {
        UserID = id;
        FacebookID = facebookId;
    }
}

public class pRanking
{
    public string UserID;
    public string Name;
    public double Score;
    public int Rank;
}

public class pIAP : BaseProtocol
{
    public string Package;
    public string SubscriptionID;
    public string PurchaseToken;
    public int Result;
    public int ConsumptionState;
    public long PurchaseTimeMillis;
}

public class pCoupon : BaseProtocol
{
    public string Code;
    public bool Result;
    public int Gem;
    public int Roll;
}

public class pCheckExist : BaseProtocol
{
    public int LoginType;
    public string UserID;
    public bool IsNew;
}
