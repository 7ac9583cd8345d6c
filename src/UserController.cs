/*
 * Posts each command as UTF-8 JSON to ServerURL plus the command name, and parses the reply into
 * the request's own type. Login, Update and the two ranking calls first copy the current profile
 * into the request's User. The ranking calls also add the ranking type and friends, store the
 * returned Ranking and UserIndex, and raise onRankingChanged before the caller's handler runs. A
 * failed, non-200 or unparsable reply shows the network error popup instead of reaching the
 * handler.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// The game server's client: one call per command, the answer (of the request's type) handed to the handler on the main thread.
/// </summary>
public static class UserController
{
    public delegate void ResponseHandler(BaseProtocol response);
    public delegate void RankingChanged();
    /// <summary>
    /// Clear removes every subscriber, so listeners must subscribe again after it.
    /// </summary>
    public static event RankingChanged onRankingChanged;

    public static string ServerURL = "http://localhost:8080/";
    /// <summary>
    /// Each ranking answer replaces this list rather than editing it; UIRankingItem reads it by
    /// index.
    /// </summary>
    public static List<pRanking> Ranking = new List<pRanking>();
    public static int UserIndex;

    public static void Version(ResponseHandler handler)
    {
        Send("Version", new BaseProtocol(), handler);
    }

    public static void Login(pBase request, ResponseHandler handler)
    {
        Send("Login", WithUser(request), handler);
    }

    public static void Update(pBase request, ResponseHandler handler)
    {
        Send("Update", WithUser(request), handler);
    }

    public static void UpdateScore(pBase request, ResponseHandler handler)
    {
        SendRanking("UpdateScore", request, handler);
    }

    public static void GetRanking(pBase request, ResponseHandler handler)
    {
        SendRanking("GetRanking", request, handler);
    }

    public static void CheckExist(pCheckExist request, ResponseHandler handler)
    {
        // CheckExist, CouponCheck and IAP pass the request as given, without the copied profile;
        // Send still fills in its ID.
        Send("CheckExist", request, handler);
    }

    public static void CouponCheck(pCoupon request, ResponseHandler handler)
    {
        Send("CouponCheck", request, handler);
    }

    public static void IAP(pIAP request, ResponseHandler handler)
    {
        Send("IAP", request, handler);
    }

    public static void Clear()
    {
        // Drops every subscriber as well as the cached ranking.
        onRankingChanged = null;
        Ranking.Clear();
        UserIndex = 0;
    }

    static pBase WithUser(pBase request)
    {
        UserData data = UserData.Current;
        // A new pUser is built on every call, so the request carries the profile as it is at send
        // time, including the serialized save in Data.
        request.User = new pUser()
        {
            UserID = data.ID, LoginType = data.LoginType, Name = data.Name, Locale = data.Locale, Session = data.Session,
            FacebookID = data.FacebookID, GoogleID = data.GoogleID, Money = data.Money, HighScore = data.HighScore,
            Gem = data.Gem, Roll = data.Rolls, Fame = data.Fame, Data = data.Serialize()
        };
        return request;
    }

    static void SendRanking(string command, pBase request, ResponseHandler handler)
    {
        // WithUser returns the same object, so the ranking type and friends are set on request
        // itself.
        WithUser(request).RankingType = RankingPanel.RankingType;
        request.Friends = new List<pFriend>(UserData.Current.Friends.Values);
        Send(command, request, response =>
        {
            // The reply is parsed as the request's type, so a pBase request gives a pBase answer
            // here.
            pBase answer = (pBase)response;
            // A null list from the server becomes an empty one, so readers of Ranking never see
            // null.
            Ranking = answer.Ranking ?? new List<pRanking>();
            UserIndex = answer.UserIndex;
            if (onRankingChanged != null)
                onRankingChanged();
            if (handler != null)
                handler(response);
        });
    }

    static void Send(string command, BaseProtocol request, ResponseHandler handler)
    {
        request.ID = UserData.Current.ID;
        byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
        new HTTP.Request("post", ServerURL + command, bytes).Send(r =>
        {
            object answer = null;
            if (r.exception == null && r.response != null && r.response.status == 200)
            {
                try
                {
                    // Parses into the request's runtime type, so a handler can cast the answer
                    // back to the type it sent.
                    answer = JsonConvert.DeserializeObject(r.response.Text, request.GetType());
                }
                catch (JsonException)
                {
                }
            }
            // Also reached when the body is a literal JSON null, which parses to null without
            // throwing.
            if (answer == null)
                MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"));
            else if (handler != null)
                handler((BaseProtocol)answer);
        });
    }
}
