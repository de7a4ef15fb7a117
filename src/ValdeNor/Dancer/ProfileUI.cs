/*
 * Shows one character's profile. SetProfile loads the CharacterProfileData asset from Resources
 * and takes the first row whose CharacterID matches. It copies that row's text fields into the
 * labels, turning the stored team number into a team name. The decoration object is shown only
 * when the character ID is 4 and hidden otherwise.
 */
using System.Linq;
using VELBEVEX.Excel;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    /// <summary>
    /// Dancer著キャラ設定コンテナ
    /// </summary>
    public class ProfileUI : MonoBehaviour
    {
        [Header("キャラクター名")]
        [SerializeField]
        private Text characterName = null;
        [Header("キャラクター名英語表記")]
        [SerializeField]
        private Text englishName = null;

        [Header("所属チーム")]
        [SerializeField]
        private Text teamName = null;
        [Header("誕生日")]
        [SerializeField]
        private Text birthday = null;
        [Header("血液型")]
        [SerializeField]
        private Text bloodType = null;
        [Header("星座")]
        [SerializeField]
        private Text constellation = null;
        [Header("身長")]
        [SerializeField]
        private Text height = null;
        [Header("体重")]
        [SerializeField]
        private Text weight = null;
        [Header("趣味")]
        [SerializeField]
        private Text hobby = null;
        [Header("特技")]
        [SerializeField]
        private Text specialSkill = null;
        [Header("好き")]
        [SerializeField]
        private Text like = null;
        [Header("嫌い")]
        [SerializeField]
        private Text hate = null;
        [Header("キャッチコピー")]
        [SerializeField]
        private Text catchCopy = null;
        [Header("学年・クラス")]
        [SerializeField]
        private Text school = null;
        [Header("部屋")]
        [SerializeField]
        private Text room = null;
        [Header("家族")]
        [SerializeField]
        private Text family = null;
        [Header("CV")]
        [SerializeField]
        private Text cv = null;

        [Header("ノエルのキャッチコピーの天使を消す線")]
        [SerializeField]
        private GameObject noelDecoImage = null;

        /// <summary>
        /// A path relative to a Resources folder, given without a file extension, as Resources.Load
        /// expects.
        /// </summary>
        private readonly string profilePath = "CharacterProfileData";

        /// <summary>
        /// キャラクタープロフィールを反映させる
        /// </summary>
        /// <param name="charaID">表示させたいキャラクターのID</param>
        public void SetProfile(int charaID)
        {
            // The asset is loaded again on every call instead of being kept in a field.
            var profile = Resources.Load<CharacterProfileData>(profilePath);
            // FirstOrDefault gives null for an ID with no row, and the next line then throws. When
            // IDs repeat, only the first matching row is shown.
            var editData = profile.param.FirstOrDefault(p => p.CharacterID == charaID);
            
            characterName.text = editData.CharacterName;
            englishName.text = editData.EnglishName;
            // The row stores the team as an int, which is cast to TeamID to look up its display
            // name.
            teamName.text = CommonEnums.CommonEnums.GetTeamName((CommonEnums.TeamID)editData.TeamID);
            birthday.text = editData.Birthday;
            bloodType.text = editData.BloodType;
            constellation.text = editData.Constellation;
            height.text = editData.Height;
            weight.text = editData.Weight;
            hobby.text = editData.Hobby;
            specialSkill.text = editData.SpecialSkill;
            like.text = editData.Like;
            hate.text = editData.Hate;
            catchCopy.text = editData.CatchCopy;
            school.text = editData.School;
            room.text = editData.Room;
            family.text = editData.Family;
            cv.text = editData.Cv;
            
            noelDecoImage.SetActive(charaID == 4);
        }
    }
}
