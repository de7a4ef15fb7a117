/*
 * Drives one costume cell in a costume list. Set stores the costume data, card ID and open flag,
 * starts an asynchronous load of the icon, and resets the overlays so that at most the locked
 * overlay shows. The owner listens to wearButtonClick and then calls SetWearing, which lights one
 * of two wearing markers depending on the room type. The icon load's subscription is tied to this
 * object's lifetime.
 */
using VELBEVEX.AssetBundle;
using ValdeNor.Character;
using ValdeNor.Menu;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    public class CostumeContent : MonoBehaviour
    {
        [SerializeField]
        private Image costumeIcon = null;
        [SerializeField]
        private Button wearButton = null;
        [SerializeField]
        private GameObject dressingWearing = null;
        [SerializeField]
        private GameObject selectWearing = null;
        [SerializeField]
        private GameObject unopened = null;

        public CostumeData costumeData { get;  private set; }
        public int CardID { get; private set; }
        public bool IsOpenCostume { get; private set; }

        /// <summary>
        /// When the optional arguments are left out, the costume counts as open and gets card ID 1.
        /// Both wearing markers are cleared here, so SetWearing has to be called after Set to show
        /// the current choice.
        /// </summary>
        public void Set(CostumeData data, int charaID, bool isOpen = true, int cardID = 1)
        {
            costumeData = data;
            CardID = cardID;
            IsOpenCostume = isOpen;
            // Runs after costumeData is assigned, because the icon path is built from its
            // CostumeID.
            LoadCostumeIcon(charaID);
            
            unopened.SetActive(!IsOpenCostume);
            dressingWearing.SetActive(false);
            selectWearing.SetActive(false);
        }

        /// <summary>着るボタンのクリック</summary>
        public System.IObservable<Unit> wearButtonClick()
        {
            return wearButton.OnClickAsObservable();
        }

        public void SetWearing(bool isWear, DressingRoomType roomType)
        {
            if (roomType == DressingRoomType.ChangeCostume)
            {
                selectWearing.SetActive(isWear);
            }
            else
            {
                dressingWearing.SetActive(isWear);
            }
        }

        /// <summary>
        /// AssetBundleからアイコンをロードする
        /// </summary>
        /// <param name="charaID">キャラクターID</param>
        private void LoadCostumeIcon(int charaID)
        {
            // The error handler calls ignore on every failure and never retry. The sprite is
            // replaced only when a non-null one arrives. AddTo disposes the subscription when this
            // object is destroyed.
            AssetLoader.LoadAsObservable<Sprite>(AssetPath.CostumeIcon(charaID, costumeData.CostumeID), true,
                (ex, retry, critical, ignore) =>
                {
                    ignore();
                }).Subscribe(data =>
            {
                if (data != null)
                {
                    var sprite = data;
                    if (sprite != null)
                    {
                        costumeIcon.sprite = sprite;
                    }
                }
            })
            .AddTo(this);
        }

        private void OnDestroy()
        {
            costumeData = null;
        }
    }
}
