/*
 * Lets the player drag a 2D object with the mouse inside a trapezoid set by four world-space
 * corners, and rescales the object from its height every frame. Update starts a drag when a press
 * lands on the object's own collider, then moves it to the cursor minus the grab offset. Each
 * target is tested with IsInsideTrapezoid; a target outside is pulled back by ClampToTrapezoid,
 * which also ends the drag, so the player must click again.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DragAndDropPhysics : MonoBehaviour
{
    [Header("Углы трапеции (в мировых координатах)")]
    [SerializeField] private Vector2 topLeft     = new Vector2(-2f,  2f);
    [SerializeField] private Vector2 topRight    = new Vector2( 2f,  2f);
    [SerializeField] private Vector2 bottomLeft  = new Vector2(-4f, -2f);
    [SerializeField] private Vector2 bottomRight = new Vector2( 4f, -2f);

    [Header("Настройки границ")]
    [Tooltip("На сколько отступить от края, чтобы объект не застревал")]
    [SerializeField] private float boundaryPadding = 0.15f;

    private Collider2D myCollider;
    private Camera cam;
    private Vector2 offset;
    private bool isDragging = false;

    private void Awake()
    {
        myCollider = GetComponent<Collider2D>();
        cam = Camera.main;
    }

    private void Update()
    {
        // Scale falls linearly with height: y = 0 gives 0.0667, y = 2 gives 0.025 and y = -2 gives
        // 0.1083, and z is set to minus that value.
        float scale = -0.0208333f * transform.position.y + 0.116667f - 0.05f;
        float z   = -1 * scale;
        transform.localScale = new Vector3(scale, scale, 1f);
        transform.position   = new Vector3(transform.position.x, transform.position.y, z);

        Mouse mouse = Mouse.current;
        if (mouse == null || cam == null) return;

        Vector2 mouseWorldPos = GetMouseWorldPosition(mouse);

        // The press frame only records the grab offset; the object starts moving on the next
        // frame.
        if (mouse.leftButton.wasPressedThisFrame && myCollider.OverlapPoint(mouseWorldPos))
        {
            isDragging = true;
            offset = mouseWorldPos - (Vector2)transform.position;
        }

        else if (isDragging)
        {
            if (mouse.leftButton.wasReleasedThisFrame)
            {
                isDragging = false;
            }
            else
            {
                Vector2 targetPos = mouseWorldPos - offset;

                // Leaving the shape clamps the object back inside and ends the drag, so it stops
                // at the border rather than sliding along it.
                if (!IsInsideTrapezoid(targetPos))
                {
                    targetPos = ClampToTrapezoid(targetPos);
                    transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);

                    isDragging = false;
                }
                else
                {
                    transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
                }
            }
        }
    }
    private Vector2 ClampToTrapezoid(Vector2 point)
    {
        // Example with the default corners and padding 0.15: y is held in [-1.85, 1.85]; at y = 0,
        // t = 0.5 and the edges are x = -3 and x = 3, so x is held in [-2.85, 2.85] and a target
        // of (5, 0) becomes (2.85, 0).
        float minY = bottomLeft.y + boundaryPadding;
        float maxY = topLeft.y    - boundaryPadding;
        float clampedY = Mathf.Clamp(point.y, minY, maxY);

        // Линейная интерполяция (0..1) по Y между нижней и верхней сторонами
        float t = Mathf.InverseLerp(bottomLeft.y, topLeft.y, clampedY);

        // Интерполируем левую и правую границы трапеции для найденного Y
        float leftEdgeX  = Mathf.Lerp(bottomLeft.x,  topLeft.x,  t);
        float rightEdgeX = Mathf.Lerp(bottomRight.x, topRight.x, t);

        // Учитываем отступы от левой и правой стороны (boundaryPadding)
        float minX = leftEdgeX  + boundaryPadding;
        float maxX = rightEdgeX - boundaryPadding;

        // Если отступы пересеклись (трапеция очень узкая, объект шире) — ставим в центр
        float clampedX = minX > maxX
            ? (minX + maxX) / 2f
            : Mathf.Clamp(point.x, minX, maxX);

        return new Vector2(clampedX, clampedY);
    }

    private bool IsInsideTrapezoid(Vector2 point)
    {
        // The sign of each edge's cross product with the vector to the point shows which side the
        // point is on, and the point is inside when all nonzero signs agree. The default corners
        // run clockwise, so (0, 0) gives negative signs: the top edge (4, 0) against (2, -2) gives
        // -8.
        Vector2[] corners = { topLeft, topRight, bottomRight, bottomLeft };
        int sign = 0; // 0 = не определён, 1 = положительный знак, -1 = отрицательный знак

        for (int i = 0; i < corners.Length; i++)
        {
            Vector2 a = corners[i];
            Vector2 edge = corners[(i + 1) % corners.Length] - a; 
            Vector2 toPoint = point - a; 

            // векторное произведение ребра и вектора к точке - определяет, с какой стороны от прямой лежит точка
            float cross = edge.x * toPoint.y - edge.y * toPoint.x;

            // A zero means the point lies on that edge's line; skipping it makes points on the
            // border count as inside.
            if (cross == 0f) continue;

            int currentSign = cross > 0f ? 1 : -1;

            if (sign == 0)
                sign = currentSign;
            else if (sign != currentSign)
                return false;
        }

        return true;
    }

    private Vector2 GetMouseWorldPosition(Mouse mouse)
    {
        Vector2 screenPosition = mouse.position.ReadValue();
        return cam.ScreenToWorldPoint(screenPosition);
    }

    private void OnDrawGizmosSelected()
    {
        float z = -1f;
        Vector3 tl = new Vector3(topLeft.x, topLeft.y, z);
        Vector3 tr = new Vector3(topRight.x, topRight.y, z);
        Vector3 br = new Vector3(bottomRight.x, bottomRight.y, z);
        Vector3 bl = new Vector3(bottomLeft.x, bottomLeft.y, z);

        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(tl, 0.15f);
        Gizmos.DrawSphere(tr, 0.15f);
        Gizmos.DrawSphere(br, 0.15f);
        Gizmos.DrawSphere(bl, 0.15f);

        Gizmos.color = new Color(1f, 0f, 1f, 0.8f);
        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(tr, br);
        Gizmos.DrawLine(br, bl);
        Gizmos.DrawLine(bl, tl);

        // Each edge is drawn twice more, shifted this far to either side, to thicken the outline:
        // top and bottom shift vertically, the sides horizontally.
        float thickness = 0.05f;
        Gizmos.DrawLine(tl + Vector3.up * thickness, tr + Vector3.up * thickness);
        Gizmos.DrawLine(tl - Vector3.up * thickness, tr - Vector3.up * thickness);
        Gizmos.DrawLine(br + Vector3.up * thickness, bl + Vector3.up * thickness);
        Gizmos.DrawLine(br - Vector3.up * thickness, bl - Vector3.up * thickness);

        Gizmos.DrawLine(tl + Vector3.right * thickness, bl + Vector3.right * thickness);
        Gizmos.DrawLine(tl - Vector3.right * thickness, bl - Vector3.right * thickness);
        Gizmos.DrawLine(tr + Vector3.right * thickness, br + Vector3.right * thickness);
        Gizmos.DrawLine(tr - Vector3.right * thickness, br - Vector3.right * thickness);
    }
}
