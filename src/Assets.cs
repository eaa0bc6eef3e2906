using UnityEngine;
using System.Xml;

/// <summary>
/// Inspector references (sprites and prefabs) and the level packs read from Resources/Levels.
/// </summary>
public class Assets : MonoBehaviour {
	public static Assets Instance;

	public Sprite squareNormal, squareFull, squareFix, squareFixColor, squareDown, selectSQ, levelUnlock, wayImg, squareChapter;
	public Sprite[] nums;
	// backgrounds: 0 menus, 3 level complete, 4 and up the levels
	public Sprite[] sh;
	public GameObject square, way, levelButton;
	// the level nodes of each pack
	public XmlNodeList[] nodelist = new XmlNodeList[8];

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
		for (int i = 0; i < nodelist.Length; i++) {
			XmlDocument xml = new XmlDocument ();
			xml.LoadXml (Resources.Load<TextAsset> ("Levels/" + i).text);
			nodelist [i] = xml.DocumentElement.ChildNodes;
		}
	}
}
