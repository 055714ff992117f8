/*
 * Progress-bar Image drawn by a material loaded from Resources. ModifyMesh packs the rect size
 * into uv1, the fill value and fill alpha into uv2, the background RGBA into the tangent and the
 * fill RGB into the normal, with RGB scaled by the canvas-to-object scale ratio. Update clamps
 * fillValue to 0..1 and rebuilds only when it changed, so setting the public field is enough to
 * redraw.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIAngledProgress : Image, IMeshModifier
{
    public float fillValue = 0.3f;
    public Color backgroundColor = Color.gray;
    public Color fillColor = Color.cyan;

    Material theMaterial;
    RectTransform rectTransform;

    /// <summary>
    /// -1 lies outside the clamped range, so the first Update always refreshes.
    /// </summary>
    float prevFillValue = -1;

    void Awake()
    {
        Init();
        Refresh();
    }

    private void Init()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        if (theMaterial == null)
        {
            theMaterial = Resources.Load("Materials/UIAngledProgress") as Material;
            material = theMaterial;
        }
    }

    public void Refresh()
    {
        this.SetAllDirty();
    }

    public void SetColor(Color targetColor)
    {
    }

    void Update()
    {
        if (prevFillValue != fillValue)
        {
            // Out-of-range values are clamped before being stored; for example, 1.4 becomes 1.
            fillValue = Mathf.Clamp(fillValue, 0, 1);
            prevFillValue = fillValue;
            Refresh();
        }
    }

    public void ModifyMesh(VertexHelper verts)
    {
        var vertex = new UIVertex();

        float scale_factor = canvas.transform.lossyScale.x / transform.lossyScale.x;

        for (int i = 0; i < verts.currentVertCount; i++)
        {
            verts.PopulateUIVertex(ref vertex, i);

            vertex.color = vertex.color;
            vertex.uv1 = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
            vertex.uv2 = new Vector2(fillValue, fillColor.a);
            // Only the RGB channels carry the scale ratio; the alphas in tangent.w and uv2.y stay
            // unscaled.
            vertex.tangent = new Vector4(backgroundColor.r * scale_factor, backgroundColor.g * scale_factor, backgroundColor.b* scale_factor, backgroundColor.a);
            vertex.normal = new Vector3(fillColor.r* scale_factor, fillColor.g* scale_factor, fillColor.b* scale_factor);
            
            verts.SetUIVertex(vertex, i);

        }
    }

    public void ModifyMesh(Mesh mesh)
    {
        using (var verts = new VertexHelper(mesh))
        {
            ModifyMesh(verts);
            verts.FillMesh(mesh);
        }
    }
}
