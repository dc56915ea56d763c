/*
 * UI Text component that loads its own font and can fill its text from numbered text entries. When
 * GSYS.assetBundleResources is set, the font comes from that bundle under the name GSYS maps
 * FONT_PATH to, and the font's material is passed to GSYS. Otherwise the font comes from Resources
 * at FONT_PATH. Awake and OnEnable load the font only when none is assigned, then mark the graphic
 * dirty. Regaining focus or resuming from pause reloads the font through a coroutine and redraws.
 * When TextID is nonzero, Awake builds the text from TextLines consecutive entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;

[AddComponentMenu("uGUIMenu/TextObject")]
public class TextObject : Text
{
    public int  TextID;//テキストのID
    public int TextLines;//テキスト行数

    /// <summary>
    /// The same path serves both sources: the bundle lookup passes it through
    /// GSYS.getFileNameAssetBundleResources, while Resources uses it directly.
    /// </summary>
    public const string FONT_PATH = "font/ume-tgc5_0";

    private IEnumerator OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // StartCoroutine is yielded so SetAllDirty runs only after the reload coroutine has
            // returned, and the rebuild then uses the font it assigned.
            yield return StartCoroutine("LoadTextAsync");
            SetAllDirty();
        }
        yield return null;
    }
    IEnumerator LoadTextAsync()
    {
        if (GSYS.assetBundleResources != null)
        {
            AssetBundleRequest req = GSYS.assetBundleResources.LoadAssetAsync<Font>(GSYS.getFileNameAssetBundleResources(FONT_PATH));
            font = req.asset as Font;
            // As in Awake and OnEnable, a font taken from the bundle also has its material passed
            // to GSYS; the Resources branch skips this.
            GSYS.setMaterialAssetBundleResources(font.material);
        }
        else
        {
            ResourceRequest req = Resources.LoadAsync<Font>(FONT_PATH);
            font = req.asset as Font;
        }
        yield break;
    }
    private IEnumerator OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            yield return StartCoroutine("LoadTextAsync");
            SetAllDirty();
        }
        yield return null;
    }

    void Awake()
    {
        if (font == null)
        {
            if (GSYS.assetBundleResources != null)
            {
                font = GSYS.assetBundleResources.LoadAsset<Font>(GSYS.getFileNameAssetBundleResources(FONT_PATH));
                GSYS.setMaterialAssetBundleResources(font.material);
            }
            else
            {
                font = Resources.Load<Font>(FONT_PATH);
            }
            // Marks the component dirty only when a font was just assigned here, so its layout and
            // mesh are rebuilt with it.
            SetAllDirty();
        }

         if(TextID != 0)
        {
            this.text = PrefabData.TEXT(TextID);

            // Consecutive IDs become the extra lines. For example, TextID 10 with TextLines 3
            // gives TEXT(10), a newline, TEXT(11), a newline, then TEXT(12). A TextLines value of
            // 0 or below adds nothing, because the loop starting at 1 never runs.
            if(TextLines != 1)
            {
                StringBuilder test = new StringBuilder();
                test.Append(this.text);
                for(int i = 1; i < TextLines;i ++)
                {
                    test.Append("\n" + PrefabData.TEXT(TextID + i));
                }
                this.text = test.ToString();
            }

            if (GSYS.assetBundleResources != null)
            {
                // This only runs for objects with a nonzero TextID, and hands the component's
                // current material to GSYS.
                GSYS.setMaterialAssetBundleResources(material);
            }
        }
    }

    void OnEnable()
    {
        // The base Text enable logic runs first, then the same font fallback as Awake is applied.
        base.OnEnable();
        if (font == null)
        {
            if (GSYS.assetBundleResources != null)
            {
                font = GSYS.assetBundleResources.LoadAsset<Font>(GSYS.getFileNameAssetBundleResources(FONT_PATH));
                GSYS.setMaterialAssetBundleResources(font.material);
            }
            else
            {
                font = Resources.Load<Font>(FONT_PATH);
            }
            SetAllDirty();
        }
    }

    /// <summary>
    /// Wraps Graphic.color so menus can recolour the text, for example red or white after a name
    /// check.
    /// </summary>
    public Color Color
    {
        set{color = value;}
        get{return color;}
    }
}
