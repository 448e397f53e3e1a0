/*
 * Recomputes the inherited visibility flag on demand from where the target projects into the game
 * camera's viewport.
 */
using UnityEngine;

public class UIFollowTargetEx : UIFollowTarget
{
    public void UpdateVisible()
    {
        Vector3 viewportPoint = gameCamera.WorldToViewportPoint(target.position);
        // Strict tests mean a point exactly on a viewport edge, at 0 or 1, does not count as
        // inside.
        var canShow = (gameCamera.isOrthoGraphic || viewportPoint.z > 0.0f) &&
           (!disableIfInvisible || (viewportPoint.x > 0.0f && viewportPoint.x < 1.0f && viewportPoint.y > 0.0f && viewportPoint.y < 1.0f));
        mIsVisible = !canShow;
    }
}
