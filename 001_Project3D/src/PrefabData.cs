/*
 * Holds shared menu assets (prefabs, sprite tables and a text table) in one ScriptableObject and
 * exposes them through static accessors. Every accessor goes through Main, which loads the asset
 * once and caches it in a static field. It loads from the asset bundle when
 * GSYS.assetBundleResources is set, and otherwise from Resources at DATA_PATH. Delete drops the
 * cache so the next access loads again. The id-based getters index their arrays or lists directly,
 * so ids must fall inside the serialized ranges.
 */
using System.Collections.Generic;
using UnityEngine;
using uGUI;

public class PrefabData : ScriptableObject
{
    public const string DATA_PATH = "GrowthBoard/PrefabData";

    [SerializeField]
    private TextData m_TextData;

	[SerializeField]
	private Sprite[] m_BoardImage;

	[SerializeField]
	private Sprite[] m_icon;

    [SerializeField]
    private Sprite[] m_TextIcon;

	[SerializeField]
	private Sprite[] m_ZukanType;

	[SerializeField]
	private Sprite[] m_PointImage;

    [SerializeField]
    private GameObject m_TabButton;

    [SerializeField]
    private GameObject m_uGUIMenu;

    [SerializeField]
    private GameObject m_GrowthBoard_TOP;

    [SerializeField]
    private GameObject m_GrowthBoard_Main;

    [SerializeField]
    private GameObject m_GrowthBoard_Board;

    [SerializeField]
    private GameObject m_GrowthBoard_Item;

    [SerializeField]
    private GameObject m_Soubi_TOP;
    [SerializeField]
    private GameObject m_Soubi_Item;

    [SerializeField]
    private GameObject m_Status_TOP;

	[SerializeField]
	private GameObject m_LineObject;

	[SerializeField]
	private GameObject m_PointButtonObject;

	[SerializeField]
	private GameObject m_ParamText;

	[SerializeField]
	private GameObject m_Zukan;

	[SerializeField]
	private GameObject m_TextInput;

	[SerializeField]
	private List<Sprite> SpriteList = new List<Sprite>();

	[SerializeField]
	private List<Sprite> LineList = new List<Sprite>();

	[SerializeField]
	private List<Sprite> ButtonList = new List<Sprite>();
	
	private static PrefabData m_Main;

    /// <summary>
    /// Nothing is read until the first accessor runs. The bundle name is built from DATA_PATH plus
    /// ".asset". If the load yields no PrefabData, m_Main stays null and the load is tried again on
    /// the next access.
    /// </summary>
    private static PrefabData Main
    {
        get
        {
            if (m_Main == null)
            {
                if (GSYS.assetBundleResources != null)
                {
                    m_Main = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(DATA_PATH) + ".asset") as PrefabData;
                }
                else
                {
                    m_Main = Resources.Load<PrefabData>(DATA_PATH);
                }
            }
            return m_Main;
        }
    }

    /// <summary>
    /// Returns entry id of the serialized text table. Other classes use these entries as
    /// string.Format patterns, so an entry's placeholders must match the arguments passed with it.
    /// </summary>
    public static string TEXT(int id)
    {
        return Main.m_TextData.Data[id];
    }

	/// <summary>
	/// Clears only the cached reference; the next accessor reloads the asset by the same
	/// bundle-or-Resources rule.
	/// </summary>
	public static void Delete()
	{
		m_Main = null;
	}

    public static GameObject TabButton { get { return Main.m_TabButton; } }

    public static GameObject uGUIMenu { get { return Main.m_uGUIMenu; } }

    public static GameObject GrowthBoard_TOP { get { return Main.m_GrowthBoard_TOP; } }

    public static GameObject GrowthBoard_Main { get { return Main.m_GrowthBoard_Main; } }

    public static GameObject GrowthBoard_Board { get { return Main.m_GrowthBoard_Board; } }

    public static GameObject GrowthBoard_Item { get { return Main.m_GrowthBoard_Item; } }

    public static GameObject Soubi_TOP { get { return Main.m_Soubi_TOP; } }
    public static GameObject Soubi_Item { get { return Main.m_Soubi_Item; } }

    public static GameObject Status_TOP { get { return Main.m_Status_TOP; } }

    public static Sprite GetBoardImage(int id)
    {
        return Main.m_BoardImage[id];
    }

    public static GameObject LineObject { get { return Main.m_LineObject; } }

	public static GameObject PointButtonObject { get { return Main.m_PointButtonObject; } }

	public static GameObject ParamTextObject { get { return Main.m_ParamText; } }
	public static GameObject Zukan { get { return Main.m_Zukan; } }

	public static GameObject TextInput { get { return Main.m_TextInput; } }

	public static Sprite GetLineSprite(int id) { return Main.LineList[id]; }
	public static Sprite GetSprite(int id) { return Main.SpriteList[id]; }
	public static Sprite GetButton(int id) { return Main.ButtonList[id]; }
	public static Sprite GetIcon(int id) { return Main.m_icon[id]; }

    public static Sprite GetTextIcon(int id) { return Main.m_TextIcon[id]; }

	public static Sprite GetZukanType(int id) { return Main.m_ZukanType[id]; }

	/// <summary>
	/// The POINT value is cast to int and used as the index, so m_PointImage must be ordered like
	/// the enum's values.
	/// </summary>
	public static Sprite GetNodeImage(POINT id) { return Main.m_PointImage[(int)id]; }
}
