// Stand-in for the title's operator side (what PlayFab's Game Manager offers): the game's server is not here, so the host and
// the tests reach the in-memory server (Server.cs) through this class; the game never calls it. A plain stand-in: reset, seed,
// read and adjust, and whether answers are pending; no permissions or audit trail. Unknown players, currencies or trades throw
// ArgumentException.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    public static class PlayFabAdmin
    {
        public static string CurrentPlayerId => Server.Current?.Id;

        private static T Ask<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (PlayFabException e)
            {
                throw new ArgumentException(e.Message);
            }
        }

        // An empty server; the chest's random starts again from the last seed.
        public static void Reset()
        {
            Server.Reset();
            PlayFabClientAPI.DropAnswers();
        }

        // Calls made and not answered yet: they are answered on the next frames
        public static bool AnswersPending => PlayFabClientAPI.Pending;

        public static void Seed(int seed)
        {
            Server.Seed = seed;
            Server.Random = new Random(seed);
        }

        public static void GrantCurrency(string playFabId, string code, int amount)
        {
            Ask(() => Server.AddCurrency(Server.Find(playFabId), code, amount));
        }

        public static void PublishNews(string title, string body)
        {
            Server.PublishNews(title, body);
        }

        public static int GetCurrency(string playFabId, string code)
        {
            return Ask(() => Server.AddCurrency(Server.Find(playFabId), code, 0));
        }

        public static int GetStatistic(string playFabId, string name)
        {
            return Ask(() => Server.Find(playFabId).Statistics.TryGetValue(name ?? string.Empty, out int value) ? value : 0);
        }

        public static List<string> GetItemIds(string playFabId)
        {
            return Ask(() => Server.Find(playFabId).Items.Select(i => i.ItemId).ToList());
        }

        public static Dictionary<string, string> GetUserData(string playFabId)
        {
            return Ask(() => Server.Find(playFabId).Data.ToDictionary(d => d.Key, d => d.Value.Value));
        }

        public static string GetDisplayName(string playFabId)
        {
            return Ask(() => Server.Find(playFabId).DisplayName);
        }

        public static void BackdateTrade(string tradeId, TimeSpan by)
        {
            Ask(() => (Server.Trades.FirstOrDefault(t => t.Info.TradeId == tradeId) ?? throw new ArgumentException("no trade " + tradeId)).Info.OpenedAt -= by);
        }
    }
}
