/*
 * Asset storing four named materials, creatable from the assets create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Materials_", menuName = "Gyrosphere/Materials Terrain", order = 1)]
public class MaterialsTerrain : ScriptableObject {

    [Space(10)]    public Material top;
    public Material topSides;
    public Material sides;
    public Material bottom;
}
