/*
 * Keeps one name-entry input field and lets other code drive it through static members that act on
 * that single instance. Init instantiates a prefab, or builds a bare object tree when the prefab
 * lacks this component. It then sets the camera viewport, canvas scaling, text, position and font,
 * and shows the field. A finished edit is copied into the static text, and an empty entry falls
 * back to the default. Delete destroys the instance so that the next Init creates a fresh one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class NameInput : MonoBehaviour
{
    private static NameInput Main = null;

    public Canvas Canvas = null;

    public InputField Field = null;

    public static string defaultText;

    public static string text;

    public static int font_reload_flg = 0;

    private void Awake()
    {
        // A second instance destroys itself, so Main keeps the first one.
        if (Main != null)
        {
            Destroy(gameObject);
            return;
        }
        Main = this;

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing hides the whole object; nothing here shows it again on resume.
        if (pauseStatus) Enabled = false;
    }

    public static bool ShowFlag
    {
        // Toggles only canvas rendering; unlike Enabled, the object stays active.
        set
        {
            if (Main == null) return;
            Main.Canvas.enabled = value;
        }
    }

    public static bool Enabled
    {
        get
        {
            if (Main == null) return false;
            return Main.gameObject.activeSelf;
        }
        set
        {
            if (Main == null) return;
            Main.gameObject.SetActive(value);
        }
    }

    public static bool Null
    {
        get
        {
            if (Main == null) return true;
            return false;
        }
    }

    public static Vector3 pos
    {
        get
        {
            return Main.Field.transform.localPosition;
        }

        set
        {
            Main.Field.transform.localPosition = value;
        }
    }

    public static void OnClick()
    {
        if (Main == null) return;

        //フォーカスの設定
        EventSystem.current.SetSelectedGameObject(Main.Field.gameObject);
        //入力フィールドの選択状態のON
        Main.Field.ActivateInputField();
    }

    public static void Init(string text, Rect rect, float match, int x = 0, int y = 0)
    {
        defaultText = text;

        GameObject obj;
        var path = "3D/NameInput";
        if (GSYS.assetBundleResources != null)
        {
            // Asset bundle entries are looked up by file name plus the .prefab extension;
            // otherwise the prefab comes from Resources.
            obj = Instantiate(GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(path) + ".prefab") as GameObject);
            GSYS.setMaterialsAssetBundleResources(obj);
        }
        else
        {
            obj = Instantiate(Resources.Load<GameObject>(path));
        }

        // A prefab without this component gets the bare tree from Build.
        if (obj.GetComponentInChildren<NameInput>() == null) Build(obj);
        if (Main == null) Main = obj.GetComponentInChildren<NameInput>();

        Main.Canvas = Main.gameObject.GetComponentInChildren<Canvas>();
        var cs = Main.gameObject.GetComponentInChildren<CanvasScaler>();
        cs.matchWidthOrHeight = match;

        var cam = Main.gameObject.GetComponent<Camera>();
        cam.rect = rect;

        // The parameter text shadows the static field, so NameInput.text is needed to reach the
        // field.
        Main.Field.text = NameInput.text = text;

        Main.Field.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y);

        Enabled = true;

        // TextのProjectにFontが違う時にフォント入れ替え処理。
        font_reload_flg = 0;
        SetFont();

        // フォントが変更されない場合があったので、NextFrameで見えなく→見えるにして対応。
        Main.Field.gameObject.SetActive(false);
        Observable.NextFrame().Subscribe(_ =>
        {
            Main.Field.gameObject.SetActive(true);
        });
    }
    /// <summary>
    /// "3D/NameInput" is an engine asset; a blank copy of it (the prefab absent) gets the parts Init reads: this
    /// component with the camera, canvas and scaler, and the input field with its text, whose end of edit goes to
    /// OnEndEdit. The field sits beside the object
    /// that Enabled switches off, as Delete reads the field's text after name_input_ctrl has switched it off.
    /// </summary>
    static void Build(GameObject obj)
    {
        var main = new GameObject("NameInput");
        // The object is kept inactive so the NameInput added below runs Awake only after Field and
        // its listener are set.
        main.SetActive(false);
        main.transform.SetParent(obj.transform, false);
        main.AddComponent<Camera>();
        main.AddComponent<Canvas>();
        main.AddComponent<CanvasScaler>();
        var field = new GameObject("InputField");
        field.AddComponent<RectTransform>();
        field.transform.SetParent(obj.transform, false);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(field.transform, false);
        var input = main.AddComponent<NameInput>();
        input.Field = field.AddComponent<InputField>();
        input.Field.onEndEdit.AddListener(_ => input.OnEndEdit());
        main.SetActive(true);
    }

    public static void SetFont()
    {
        // Uses the first font in the game system's font array.
        Main.Field.GetComponentInChildren<Text>().font = Glb.Wk.game_system.tex_font_res[0];
    }

    public static void FontCheck()
    {
        // A nonzero flag applies the font once and resets the flag, so later calls do nothing
        // until it is set again.
        if (font_reload_flg != 0)
        {
            SetFont();
            font_reload_flg = 0;
        }
    }

    public static void Delete()
    {
        if (Main == null) return;
        Main.Field.GetComponentInChildren<Text>().font = null;
        // Destroy is deferred to the end of the frame, but Main is cleared at once, so Null turns
        // true and a later Init builds anew.
        Destroy(Main.gameObject);
        Main = null;
    }

    //[文字を入力した時の処理]
    public void OnEndEdit()
    {

        text = Field.text;
        // Compares the field itself; an empty entry puts defaultText back into both the field and
        // the static copy.
        if (Field.text == string.Empty)
            Field.text = text = defaultText;
    }

}
