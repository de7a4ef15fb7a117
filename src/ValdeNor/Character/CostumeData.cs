/*
 * Holds one costume's ID, name and description, filled either from a network costume record or
 * from explicit values. The public Set method overwrites all three in place, so every holder of a
 * shared instance sees the change.
 */
namespace ValdeNor.Character
{
		/// <summary>コスチュームデータ保持クラス</summary>
		public class CostumeData
		{
				public CostumeData(VELBEVEX.Network.Common.CostumeData data)
				{
						CostumeID = data.CostumeId;
						CostumeName = data.CostumeName;
						CostumeDescription = data.CostumeDescription;
				}

				public CostumeData(int id, string name, string description)
				{
						Set(id, name, description);
				}

				#region Property

				public int CostumeID { get; private set; }

				public string CostumeName { get; private set; }

				public string CostumeDescription { get; private set; }

				#endregion Property

				#region public method

				/// <summary>個々のコスチュームのセット</summary>
				/// <param name="id"></param>
				/// <param name="name"></param>
				/// <param name="description"></param>
				public void Set(int id, string name, string description)
				{
						CostumeID = id;
						CostumeName = name;
						CostumeDescription = description;

				}
				#endregion public method
		}
}
