namespace Fenlano
{
    /// <summary>
    /// Which part of a terrain shape an EditableMesh builds: the collider or the renderer.
    /// </summary>
    public enum EditableMeshType
    {
        Collider,
        Renderer
    }
}
