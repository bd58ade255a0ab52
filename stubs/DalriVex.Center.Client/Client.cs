// Stand-in for the promotion server's client (DalriVex.Center.Client): there is no server. Every
// call succeeds at once, calling back synchronously. There are no offers or rewards unless a test
// gives them with AddOffer / AddReward, and no reward of this game's own (0 and no icon) unless a
// test gives it with SetMyReward; the next Start or Check delivers them, each once.
// Test hook: FailNextStart makes the next Start not sent, calling back with the error given.
using System;
using System.Collections.Generic;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center.Client
{
    public enum Platform
    {
        Android
    }

    public class Client
    {
        static List<Response.Offer> pendingOffers = new List<Response.Offer>();
        static List<Reward> pendingRewards = new List<Reward>();
        static string startError;
        static int pendingMyRewardAmount;
        static string pendingMyRewardUrl;

        List<Response.Offer> offers = new List<Response.Offer>();
        List<Reward> rewards = new List<Reward>();
        int myRewardAmount;
        string myRewardUrl = string.Empty;
        bool test;
        bool startSent;

        public Client(string appKey, string userId, Platform platform, bool test)
        {
            this.test = test;
        }

        public static void AddOffer(Response.Offer offer)
        {
            pendingOffers.Add(offer);
        }

        public static void AddReward(Reward reward)
        {
            pendingRewards.Add(reward);
        }

        // What a player gets for installing an offered game, and the icon of it, as the server
        // sends them with a start.
        public static void SetMyReward(int amount, string url)
        {
            pendingMyRewardAmount = amount;
            pendingMyRewardUrl = url;
        }

        public static void FailNextStart(string error)
        {
            startError = error;
        }

        public bool Test
        {
            get { return test; }
        }

        public bool StartSent
        {
            get { return startSent; }
        }

        // The offers not yet answered with Offer(...).
        public IEnumerable<Response.Offer> Offers
        {
            get { return offers; }
        }

        // The rewards of the last Start or Check.
        public IEnumerable<Reward> Rewards
        {
            get { return rewards; }
        }

        public int MyRewardAmount
        {
            get { return myRewardAmount; }
        }

        public string MyRewardUrl
        {
            get { return myRewardUrl; }
        }

        public void Start(Action<int, string> callback)
        {
            if (startError != null)
            {
                string error = startError;
                startError = null;
                callback(1, error);
                return;
            }
            startSent = true;
            Receive();
            callback(0, string.Empty);
        }

        public void Check(Action<int, string> callback)
        {
            Receive();
            callback(0, string.Empty);
        }

        public void Offer(long id, bool clicked, Action<int, string> callback)
        {
            Console.WriteLine(string.Format("Client.Offer {0} clicked:{1}", id, clicked));
            offers.RemoveAll(o => o.id == id);
            callback(0, string.Empty);
        }

        public void Payment(string group, string productId, float price, string currencyCode, string zone)
        {
            Console.WriteLine(string.Format("Client.Payment {0} {1} {2} {3} {4}", group, productId, price, currencyCode, zone));
        }

        void Receive()
        {
            offers.AddRange(pendingOffers);
            pendingOffers.Clear();
            rewards = new List<Reward>(pendingRewards);
            pendingRewards.Clear();
            if (pendingMyRewardUrl != null)
            {
                myRewardAmount = pendingMyRewardAmount;
                myRewardUrl = pendingMyRewardUrl;
                pendingMyRewardUrl = null;
            }
        }
    }
}
