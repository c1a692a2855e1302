/*
 * Walls off a rectangular play area with four solid 2D box colliders built as children of this
 * object and centred on its position. CreateBorders runs at Start and again from UpdateBounds.
 * Each run first deletes existing children whose names contain Border, then creates top, bottom,
 * left and right walls and records them in the borders array in that order. The walls sit just
 * outside the map rectangle, and OnDrawGizmos outlines that inner rectangle in the editor.
 */
using UnityEngine;

// Creates borders around the map using BoxCollider2D
// Attach this to a GameObject in your scene
public class MapBounds : MonoBehaviour
{
    [Header("Map Size")]
    [Tooltip("Width of the map in world units")]
    public float mapWidth = 100f;
    [Tooltip("Height of the map in world units")]
    public float mapHeight = 100f;

    [Header("Border Settings")]
    [Tooltip("Thickness of the border colliders")]
    public float borderThickness = 1f;

    [Header("Visual (Optional)")]
    [Tooltip("Show border gizmos in editor")]
    public bool showGizmos = true;
    [Tooltip("Color of border gizmos")]
    public Color gizmoColor = Color.red;

    /// <summary>
    /// Slots 0 to 3 hold top, bottom, left and right; each rebuild overwrites them with the new
    /// walls.
    /// </summary>
    private GameObject[] borders = new GameObject[4];

    void Start()
    {
        CreateBorders();
    }

    void CreateBorders()
    {
        // Clean up any existing borders first
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Walks from the last child down because DestroyImmediate removes the child at once
            // and shifts later indices; any child whose name contains Border is removed, not just
            // walls made here.
            Transform child = transform.GetChild(i);
            if (child.name.Contains("Border"))
            {
                DestroyImmediate(child.gameObject);
            }
        }

        // Calculate half sizes for positioning
        float halfWidth = mapWidth / 2f;
        // Each wall is centred half a thickness outside the map edge, so its inner face lies on
        // the edge, and the horizontal walls reach one thickness past each end to cover the
        // corners. With 100 by 100 and thickness 1, the top wall is centred at y 50.5 and is 102
        // by 1, spanning x -51 to 51.
        float halfHeight = mapHeight / 2f;

        // Top border
        borders[0] = CreateBorder("TopBorder", 
            new Vector2(0, halfHeight + borderThickness / 2f),
            new Vector2(mapWidth + borderThickness * 2, borderThickness));

        // Bottom border
        borders[1] = CreateBorder("BottomBorder", 
            new Vector2(0, -halfHeight - borderThickness / 2f),
            new Vector2(mapWidth + borderThickness * 2, borderThickness));

        // Left border
        borders[2] = CreateBorder("LeftBorder", 
            new Vector2(-halfWidth - borderThickness / 2f, 0),
            new Vector2(borderThickness, mapHeight + borderThickness * 2));

        // Right border
        borders[3] = CreateBorder("RightBorder", 
            new Vector2(halfWidth + borderThickness / 2f, 0),
            new Vector2(borderThickness, mapHeight + borderThickness * 2));
    }

    GameObject CreateBorder(string name, Vector2 position, Vector2 size)
    {
        GameObject borderObj = new GameObject(name);
        // SetParent keeps the world position, but the local position set next replaces it, so each
        // wall is placed relative to this object and follows its rotation and scale.
        borderObj.transform.SetParent(transform);
        borderObj.transform.localPosition = new Vector3(position.x, position.y, 0);

        BoxCollider2D collider = borderObj.AddComponent<BoxCollider2D>();
        // Size is in the wall's local units; isTrigger false makes the collider block other
        // colliders instead of only reporting overlaps.
        collider.size = size;
        collider.isTrigger = false;

        return borderObj;
    }

    // Used to visualize the map bounds in editor
    void OnDrawGizmos()
    {
        if (!showGizmos) return;

        // Draws only the inner rectangle at the map edges, offset in world units from this
        // object's position, without the wall thickness.
        Gizmos.color = gizmoColor;

        // Calculate corners
        float halfWidth = mapWidth / 2f;
        float halfHeight = mapHeight / 2f;

        // Corners are around this object's position, where the walls are placed.
        Vector3 topLeft = transform.position + new Vector3(-halfWidth, halfHeight, 0);
        Vector3 topRight = transform.position + new Vector3(halfWidth, halfHeight, 0);
        Vector3 bottomLeft = transform.position + new Vector3(-halfWidth, -halfHeight, 0);
        Vector3 bottomRight = transform.position + new Vector3(halfWidth, -halfHeight, 0);

        // Draw rectangle
        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);
    }

    // Public method to update map size at runtime (optional)
    public void UpdateBounds(float width, float height)
    {
        // Stores the new size and rebuilds at once; the old walls are removed by the name-based
        // cleanup in CreateBorders.
        mapWidth = width;
        mapHeight = height;
        CreateBorders();
    }
}
