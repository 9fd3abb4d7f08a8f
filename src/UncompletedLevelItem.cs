/*
 * Displays an unfinished level entry as outlines of its areas. Start loads the level info and
 * clones a template per area with a scaled outline, and it starts the blinker for a level that was
 * never begun.
 */
using UnityEngine;

public class UncompletedLevelItem : LevelItem
{
    public GameObject sourceArea;
    public ButtonBlinker blinker;

    protected override void Start()
    {
        base.Start();

        if(index < 0) return;

        Profile.currentLevelsList.LoadLevelInfo(level.id);

        title.text = string.Empty;

        for(int i = 0; i < level.info.areas.Length; ++i)
        {
            GameObject area = AddArea(level.info.areas[i]);

            DrawOutline(area, level.info.areas[i].outlineCoords, MyUtils.HexToColor("526271"));
        }

        if(level.state == LevelState.NotStarted)
        {
            blinker.isActive = true;
        }
    }

    GameObject AddArea(AreaInfo info)
    {
        GameObject clone = Instantiate(sourceArea);
        clone.name = "Area" + info.id;
        // Passing false keeps the clone's local layout the same as the template's under the same
        // parent.
        clone.transform.SetParent(sourceArea.transform.parent, false);
        clone.SetActive(true);

        return clone;
    }

    void DrawOutline(GameObject area, Vector3[] coords, Color color)
    {
        LineRenderer line = area.GetComponent<LineRenderer>();

        // The copied material means recoloring this outline leaves the template's shared material
        // unchanged.
        Material material = new Material(line.material);
        material.color = color;
        line.material = material;

        var scaled = new System.Collections.Generic.List<Vector3>(coords);

        for(int i = 0; i < scaled.Count; ++i)
        {
            // Converts the stored coordinates to display units, so (1, 0.5, 0) becomes (19.4, 9.7,
            // 0).
            scaled[i] *= 19.4f;
        }

        line.positionCount = scaled.Count;

        line.SetPositions(scaled.ToArray());
    }
}
