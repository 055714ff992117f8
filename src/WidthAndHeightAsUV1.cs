/*
 * Mesh effect that re-reads this object's rect size on every rebuild and writes it into each
 * vertex's uv1, uv2 and tangent x and y. It then refreshes the UIAngledImage on the same object.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class WidthAndHeightAsUV1 : BaseMeshEffect
{
    private float width;
    private float height;
    private RectTransform rectTransform;

    protected WidthAndHeightAsUV1()
    { }

    void Awake()
    {
        CalcWidth();
    }

    void CalcWidth()
    {
        rectTransform = GetComponent<RectTransform>();
        width = rectTransform.rect.width;
        height = rectTransform.rect.height;
    }

    public override void ModifyMesh(VertexHelper vHelp)
    {
        // No vertex data is written while the effect is inactive.
        if (!IsActive())
            return;

        // The size is re-read on each rebuild so resizes reach the vertices.
        CalcWidth();
        int count = vHelp.currentVertCount;

        for (int i = 0; i < count; i++)
        {
            UIVertex vert = UIVertex.simpleVert;
            vHelp.PopulateUIVertex(ref vert, i);

            vert.uv1 = new Vector2(width, height);
            vert.uv2 = new Vector2(width, height);
            vert.tangent = new Vector4(width, height, 0, 0);
            vHelp.SetUIVertex(vert, i);
        }

        var angledImage = GetComponent<UIAngledImage>();
        // Marks the UIAngledImage dirty so it rebuilds with its current settings.
        angledImage.Refresh();
    }
}
