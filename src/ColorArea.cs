using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// An area of a level picture: its outline, and its fill, which grows in from where it is filled.
/// </summary>
public class ColorArea : MonoBehaviour
{
    [HideInInspector]
    public AreaInfo info;
    [HideInInspector]
    public bool filled;
    [HideInInspector]
    public float fillDurationFactor = 1f;

    public LineRenderer outline;
    public MeshFilter fill;
    public ParticleSystem particles;

    private bool drawn;
    private MeshRenderer fillRenderer;
    private Mesh mesh;
    private List<Vector3> fillVertices;
    private List<Vector3> vertices;

    private Vector3 fillFrom;
    private float fillFactor;
    private Tween fillTween;

    #region Unity events

    private void Start()
    {
        // The hidden template has no info.
        if (info == null)
        {
            return;
        }

        Draw();
    }

    private void OnDestroy()
    {
        if (fillTween != null) { fillTween.Kill(); }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Fills the area, the fill growing in from pos; it works again after HideFillAndOutline.
    /// </summary>
    public void ShowFill(Vector3 pos)
    {
        Draw();

        filled = true;

        if (mesh == null)
        {
            return;
        }

        if (fillTween != null) { fillTween.Kill(); }

        fillFrom = pos - fill.transform.position;
        fillFactor = 0;
        UpdateFill();
        fillRenderer.enabled = true;

        fillTween = DOTween.To(delegate () { return fillFactor; }, delegate (float x) { fillFactor = x; }, 1f, 0.5f * fillDurationFactor).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(UpdateFill).OnComplete(FillComplete);
    }

    public void ShowParticles(Vector3 pos)
    {
        particles.transform.position = pos;

        var main = particles.main;
        main.startColor = info.color.value;
        particles.Play();
    }

    /// <summary>
    /// Hides fill and outline; the area counts as unfilled until the next ShowFill.
    /// </summary>
    public void HideFillAndOutline()
    {
        Draw();

        if (fillTween != null) { fillTween.Kill(); fillTween = null; }

        fillRenderer.enabled = false;
        outline.enabled = false;
        filled = false;
    }

    public Vector3 GetNearestOutlinePosition(Vector3 pos, int step)
    {
        Vector3 nearest = pos;
        float nearestDistance = float.MaxValue;

        for (int i = 0; i < info.outlineCoords.Length; i += Mathf.Max(1, step))
        {
            Vector3 point = outline.transform.position + info.outlineCoords[i];
            float distance = Vector3.Distance(point, pos);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = point;
            }
        }

        return nearest;
    }

    /// <summary>
    /// True when pos lies inside the fill polygon (even-odd rule); an area without fill contains
    /// nothing.
    /// </summary>
    public bool Contains(Vector3 pos)
    {
        if (!info.hasFill || info.fillCoords == null)
        {
            return false;
        }

        Vector3 local = pos - fill.transform.position;
        Vector3[] coords = info.fillCoords;
        bool inside = false;
        for (int i = 0, j = coords.Length - 1; i < coords.Length; j = i++)
        {
            if ((coords[i].y > local.y) != (coords[j].y > local.y) &&
                local.x < coords[j].x + (local.y - coords[j].y) * (coords[i].x - coords[j].x) / (coords[i].y - coords[j].y))
            {
                inside = !inside;
            }
        }

        return inside;
    }

    #endregion

    #region Private methods

    private void Draw()
    {
        if (drawn)
        {
            return;
        }
        drawn = true;

        //outline, unscaled level coordinates
        Material lineMaterial = new Material(outline.material);
        lineMaterial.color = MyUtils.HexToColor("526271");
        outline.material = lineMaterial;
        if (info.outlineCoords != null)
        {
            outline.positionCount = info.outlineCoords.Length;
            outline.SetPositions(info.outlineCoords);
        }

        //fill, hidden until filled
        fillRenderer = fill.GetComponent<MeshRenderer>();
        fillRenderer.enabled = false;

        if (!info.hasFill || info.fillCoords == null || info.fillCoords.Length < 3)
        {
            return;
        }

        Material fillMaterial = new Material(fillRenderer.material);
        fillMaterial.color = info.color.value;
        fillRenderer.material = fillMaterial;

        fillVertices = new List<Vector3>(info.fillCoords);
        // A closing vertex equal to the first is dropped, as CompletedLevelItem does.
        if (fillVertices[0].Equals(fillVertices[fillVertices.Count - 1])) { fillVertices.RemoveAt(fillVertices.Count - 1); }
        vertices = new List<Vector3>(fillVertices);

        mesh = new Mesh();
        mesh.SetVertices(vertices);
        mesh.SetTriangles(CompletedLevelItem.GetStripTriangles(vertices.Count), 0);
        fill.mesh = mesh;
    }

    /// <summary>
    /// Scales the fill's vertices from the fill start by the tween's factor.
    /// </summary>
    private void UpdateFill()
    {
        for (int i = 0; i < fillVertices.Count; i++)
        {
            vertices[i] = fillFrom + (fillVertices[i] - fillFrom) * fillFactor;
        }
        mesh.SetVertices(vertices);
    }

    private void FillComplete()
    {
        fillTween = null;
    }

    #endregion
}
