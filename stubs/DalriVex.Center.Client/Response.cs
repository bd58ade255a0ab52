// Stand-in for the promotion server's answers (DalriVex.Center.Client.Response): an offer to show
// and a reward to give, as the server's JSON has them.
namespace DalriVex.Center.Client.Response
{
    public class Offer
    {
        public long id;
        public string applicationLink;
        public bool rewarded;
        public string landscapeImage;
        public string portraitImage;
        // "x,y,width,height" in image pixels.
        public string landscapeCloseButtonCoords;
        public string portraitCloseButtonCoords;
        // "r,g,b" or "r,g,b,a", 0-255 each.
        public string bgColor;
        public string rewardLabelColor;
    }

    public class Reward
    {
        public int rewardAmount;
    }
}
