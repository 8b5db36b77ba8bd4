/*
 * Mirrors this camera's view left to right each frame, resetting both matrices first so the flip
 * never compounds, and reverses backface winding only while it renders.
 */
using UnityEngine;

public class InvertCamera : MonoBehaviour
{
    void OnPreCull()
    {
        GetComponent<Camera>().ResetWorldToCameraMatrix();
        GetComponent<Camera>().ResetProjectionMatrix();
        GetComponent<Camera>().projectionMatrix = GetComponent<Camera>().projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
    }

    void OnPreRender()
    {
        GL.SetRevertBackfacing(true);
    }

    void OnPostRender()
    {
        GL.SetRevertBackfacing(false);
    }
}
