using UnityEngine;
public class AnimationLatch : MonoBehaviour
{
    /// <summary>
    /// Element 0 is the source whose local rotation and position every later element copies.
    /// </summary>
    GameObject[] camera_obj;
    private void OnEnable()
    {
    }
    public void CameraSet(GameObject[] obj)
    {
        camera_obj = obj;
    }
    /// <summary>
    /// Copying in LateUpdate picks up element 0's pose after this frame's Update calls; an empty or
    /// one-element array changes nothing.
    /// </summary>
    private void LateUpdate()
    {
        if (camera_obj != null)
        {
            //자기 자신은 위치잡을 필요 없음
            for (int a = 1; a < camera_obj.Length; a++)
            {
                camera_obj[a].transform.localRotation = camera_obj[0].transform.localRotation;
                camera_obj[a].transform.localPosition = camera_obj[0].transform.localPosition;

            }
        }
    }
}
