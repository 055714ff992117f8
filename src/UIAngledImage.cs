/*
 * Image that loads its material from Resources and, acting as its own mesh modifier, writes
 * per-vertex data for that material. The tint is multiplied into the vertex color, the rect size
 * goes to uv1, the left and right cut sizes to uv2, and the cut direction flags, scaled by the
 * canvas-to-object scale ratio, to the tangent. Refresh marks the graphic dirty so the mesh is
 * rebuilt with the current fields.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIAngledImage : Image, IMeshModifier
{
    public Color backgroundColor = Color.white;
    public float cutSizeLeft = 0f;
    public float cutSizeRight = 0f;
    public bool cutFromCornerLeft = true;
    public bool cutFromCornerRight = true;
    public bool cutLeftSlashRight = true;
    public bool cutRightSlashRight = true;

    Material theMaterial;
    RectTransform rectTransform;

    protected override void Awake()
    {
        base.Awake();

        Init();
    }

    protected override void Start()
    {
        base.Start();

        Refresh();
    }

    public void Refresh()
    {
        this.SetAllDirty();
    }

    public void SetColor(Color targetColor)
    {
        backgroundColor = targetColor;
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
            // The material is loaded and assigned once; the cast yields null if the asset at that
            // path is not a Material.
            theMaterial = Resources.Load("Materials/UIAngledImage") as Material;
            material = theMaterial;
        }
    }

    public void ModifyMesh(VertexHelper verts)
    {
        // Corner cuts use the full rect height, so a 40-high rect gets cuts of 40, overwriting the
        // serialized cut sizes.
        float theCutSize = 1 * rectTransform.rect.height;

        if (cutFromCornerLeft)
            cutSizeLeft = theCutSize;

        if (cutFromCornerRight)
            cutSizeRight = theCutSize;

        var vertex = new UIVertex();

        // Canvas scale over this object's scale; for example, 0.5 and 1 give 0.5.
        float scale_factor = canvas.transform.lossyScale.x / transform.lossyScale.x;
        for (int i = 0; i < verts.currentVertCount; i++)
        {
            verts.PopulateUIVertex(ref vertex, i);

            vertex.color = vertex.color * backgroundColor;
            vertex.uv1 = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
            vertex.uv2 = new Vector2(cutSizeLeft, cutSizeRight);
            // Tangent x and y are 0 for a slash-right cut and the scale ratio otherwise.
            vertex.tangent = new Vector4((cutLeftSlashRight ? 0 : 1) * scale_factor, (cutRightSlashRight ? 0 : 1) * scale_factor);

            verts.SetUIVertex(vertex, i);
        }
    }

    /// <summary>
    /// Rebuilds the mesh through a VertexHelper and writes the result back.
    /// </summary>
    public void ModifyMesh(Mesh mesh)
    {
        using (var verts = new VertexHelper(mesh))
        {
            ModifyMesh(verts);
            verts.FillMesh(mesh);
        }
    }

}
