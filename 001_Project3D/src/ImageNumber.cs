/*
 * Draws a non-negative integer as a row of textured quads, one per digit, cut from one atlas
 * texture split into 0.25-wide cells. Setting Value clamps it and marks the graphic dirty, so
 * Unity later calls OnPopulateMesh. OnPopulateMesh turns the number into a digit string, places
 * the row horizontally by the alignment pivot, and asks GetImage for each quad. GetImage maps each
 * digit to an atlas cell through GetOffSet. While NullFlag is set, every quad uses atlas cell 10
 * and the digits are zero-padded; any Value set clears NullFlag.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("uGUIMenu/ImageNumber")]
public class ImageNumber : MaskableGraphic
{
    [SerializeField]
    private Texture2D m_texture;

    [SerializeField]
    private int m_value = 0;

    public int Min = 0;

    public int Max = 99;

    /// <summary>
    /// Clamps into [Min, Max] before storing, so with the defaults 0 and 99, setting 150 stores 99
    /// and setting -4 stores 0. It also clears NullFlag and requests a full redraw.
    /// </summary>
    public virtual int Value
    {
        get
        {
            return m_value;
        }
        set
        {
            m_value = value;
            if (m_value > Max)
                m_value = Max;
            else if (m_value < Min)
                m_value = Min;

            NullFlag = false;

            SetAllDirty();
        }
    }

    public bool NullFlag = false;
    [SerializeField]
    protected float space;

    [SerializeField]
    protected float width;

    [SerializeField]
    private float height;

    [SerializeField]
    protected int length;

    [SerializeField]
    protected bool ShowZeroFlag = false;

    public TextAnchor alignment = TextAnchor.UpperLeft;

    public override Texture mainTexture
    {
        get
        {
            return m_texture;
        }
    }

    /// <summary>
    /// Maps a cell index to the UV corner of a 4-column grid: the column is index % 4 and the row
    /// is index / 4, each step 0.25. Digit 7 gives column 3, row 1, so (0.75, 0.25). NullFlag
    /// forces index 10, which gives (0.5, 0.5).
    /// </summary>
    Vector2 GetOffSet(int index)
    {
        if(NullFlag)
        {
            index = 10;
        }
        int x_index = (index % 4);
        int y_index = (index / 4);
        return new Vector2(x_index * 0.25f,y_index * 0.25f);
    }

    /// <summary>
    /// Builds one quad centred on pos, reaching width and height out on each side, and samples a
    /// 0.25 by 0.125 region from the cell's corner. The vertices come back as bottom-left,
    /// bottom-right, top-right, top-left for AddUIVertexQuad.
    /// </summary>
    protected UIVertex[] GetImage(int index,Vector3 pos)
    {
        var offset = GetOffSet(index);

        UIVertex vertex1 = UIVertex.simpleVert;
        vertex1.position = pos + new Vector3(-width,height,0);
        vertex1.uv0 = offset + new Vector2(0, 0.125f);
        vertex1.color = color;

        UIVertex vertex2 = UIVertex.simpleVert;
        vertex2.position = pos + new Vector3(width,height,0);
        vertex2.uv0 = offset + new Vector2(0.25f, 0.125f);
        vertex2.color = color;

        UIVertex vertex3 = UIVertex.simpleVert;
        vertex3.position = pos + new Vector3(width,-height,0);
        vertex3.uv0 = offset + new Vector2(0.25f, 0);
        vertex3.color = color;

        UIVertex vertex4 = UIVertex.simpleVert;
        vertex4.position = pos + new Vector3(-width,-height,0);
        vertex4.uv0 = offset + new Vector2(0, 0);
        vertex4.color = color;

        return new UIVertex[] { vertex4, vertex3, vertex2, vertex1 };
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
		vh.Clear();
        // Uses the magnitude only, since the sign is drawn as its own quad. With padding on and
        // length 3, the value 7 becomes "007".
        string s = (ShowZeroFlag || NullFlag) ? Mathf.Abs(Value).ToString("D" + length) : Mathf.Abs(Value).ToString();

        Rect pivotCorrection = GetComponent<RectTransform>().rect;
        float textWidth = space * s.Length;
        Vector3 scale = GetTextAnchorPivot(alignment);
        // Centre-style start: shifts left by the pivot's share of the total width plus half a
        // digit. Left and right pivots replace it below. Only x is set, so the vertical part of
        // the alignment does not move the digits.
        Vector3 pos = new Vector3(pivotCorrection.center.x - textWidth * scale.x - (width / 2.0f), 0, 0);

        if (scale.x == 0)
            pos.x = pivotCorrection.min.x;
        else if(scale.x == 1)
        {
            pos.x = pivotCorrection.max.x - textWidth * scale.x - (width / 2.0f);
        }

        // Negative values occur only when Min is below zero. The sign uses cell 10 and sits at
        // pos, one space left of the first digit.
        if (Value < 0)
        {
            vh.AddUIVertexQuad(GetImage(10, pos));
        }

        for (int i = 0; i < s.Length; i++)
        {
            Vector3 add = new Vector3((s.Length - i) * space, 0, 0);

            // Walks the string from its last character, so i = 0 is the ones digit, placed
            // furthest right at s.Length * space. Subtracting 48 turns '0'..'9' into cells 0..9.
            // For "42", the 2 goes at 2*space and the 4 at 1*space.
            vh.AddUIVertexQuad(GetImage(s[s.Length - 1 - i] - 48, add + pos));
        }
    }


    /// <summary>
    /// Converts an anchor to a normalized pivot: x is 0, 0.5 or 1 for left, center or right, and y
    /// is 0, 0.5 or 1 for lower, middle or upper.
    /// </summary>
    public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
    {
        switch (anchor)
        {
            case TextAnchor.LowerLeft:
                return new Vector2(0f, 0f);
            case TextAnchor.LowerCenter:
                return new Vector2(0.5f, 0f);
            case TextAnchor.LowerRight:
                return new Vector2(1, 0f);
            case TextAnchor.MiddleLeft:
                return new Vector2(0f, 0.5f);
            case TextAnchor.MiddleCenter:
                return new Vector2(0.5f, 0.5f);
            case TextAnchor.MiddleRight:
                return new Vector2(1, 0.5f);
            case TextAnchor.UpperLeft:
                return new Vector2(0.0f, 1f);
            case TextAnchor.UpperCenter:
                return new Vector2(0.5f, 1f);
            case TextAnchor.UpperRight:
                return new Vector2(1f, 1f);
            default:
                return Vector2.zero;
        }
    }
}
