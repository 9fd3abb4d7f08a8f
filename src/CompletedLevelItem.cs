/*
 * Draws a finished level as a thumbnail: after the base item starts, it loads the level's info,
 * sets the background color and blanks the title. For each area that has a fill, it clones a
 * template object and gives the clone's CanvasRenderer a tinted material and a mesh triangulated
 * by GetStripTriangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompletedLevelItem: LevelItem
{
    public Image back;
    public GameObject sourceArea;
    public Material areaMaterial;

    protected override void Start()
    {
        base.Start();

        // A negative index stops here, so the item keeps only what base.Start set up.
        if (index < 0)
        {
            return;
        }

        // Called before level.info is read below.
        Profile.currentLevelsList.LoadLevelInfo(level.id);

        back.color = level.info.backgroundColor;

        title.text = string.Empty;

        for (int i = 0; i < level.info.areas.Length; i++)
        {
            if (level.info.areas[i].hasFill)
            {
                GameObject area = AddArea(level.info.areas[i]);
                DrawFill(area, level.info.areas[i].fillCoords, level.info.areas[i].color.value);
            }
        }
    }

    private GameObject AddArea(AreaInfo info)
    {
        GameObject area = Instantiate(sourceArea);
        area.name = "Area" + info.id;
        area.transform.SetParent(sourceArea.transform.parent, false);
        area.SetActive(true);

        return area;
    }

    private void DrawFill(GameObject area, Vector3[] coords, Color color)
    {
        //set material
        CanvasRenderer renderer = area.GetComponent<CanvasRenderer>();
        // Each area gets its own copy, so setting its color leaves the shared areaMaterial
        // unchanged.
        Material material = new Material(areaMaterial);
        material.color = color;
        renderer.SetMaterial(material, null);

        //mesh
        Mesh mesh = new Mesh();

        //vertices
        List<Vector3> vertices = new List<Vector3>(coords);
        // A closed outline repeats its first vertex at the end; dropping it keeps the strip from
        // using the same position twice.
        if (vertices[0].Equals(vertices[vertices.Count - 1])) { vertices.RemoveAt(vertices.Count - 1); }
        for (int i = 0; i < vertices.Count; i++) { vertices[i] *= 19.4f; } //scale area

        //triangles
        List<int> triangles = GetStripTriangles(vertices.Count);

        //set mesh
        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);
        renderer.SetMesh(mesh);
    }

    /// <summary>
    /// Triangles over an outline of count vertices; ColorArea fills its mesh with it too.
    /// </summary>
    public static List<int> GetStripTriangles(int count)
    {
        List<int> triangles = new List<int>();

        // Walks inward from both ends of the outline in a zigzag. For count 4 it yields
        // (0,1,3),(1,2,3); for count 5 it yields (0,1,4),(1,3,4),(1,2,3). For a count of 3 or more
        // that is count minus 2 triangles.
        int pos1 = 0;
        int pos2 = count - 1;
        while (true)
        {
            triangles.Add(pos1);
            triangles.Add(pos1 + 1);
            triangles.Add(pos2);

            if (pos1 + 1 == pos2 - 1)
            {
                break;
            }
            else
            {
                triangles.Add(pos1 + 1);
                triangles.Add(pos2 - 1);
                triangles.Add(pos2);
                pos1++;
                pos2--;

                if (pos1 + 1 == pos2) { break; }
            }
        }

        return triangles;
    }
}
