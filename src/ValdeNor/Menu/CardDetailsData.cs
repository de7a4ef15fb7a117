using SceneManage.Scene;

namespace ValdeNor.Menu
{
    /// <summary>
    /// Scene data that carries the card to show into the card details scene along with the scenes
    /// to return to.
    /// </summary>
    public class CardDetailsData : SceneData
    {
        /// <summary>
        /// カードID
        /// </summary>
        private int cardID = 1;

        /// <summary>
        /// CardDetailsのデータ
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="prevScene"></param>
        /// <param name="prevAddScenes"></param>
        public CardDetailsData(int cardID, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes)
        {
            this.cardID = cardID;
        }

        /// <summary>
        /// Defaults to 1 when no ID is passed through the constructor.
        /// </summary>
        public int CardID { get { return cardID; } }
    }
}
