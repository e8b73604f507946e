// Stand-in for ProCamera2D's camera component: the camera follows the centre of its targets (headless: nothing draws).
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        readonly List<Transform> targets = new List<Transform>();

        // The component on the main camera's object.
        public static ProCamera2D Instance
        {
            get
            {
                Camera camera = Camera.main;
                return camera == null ? null : camera.GetComponent<ProCamera2D>();
            }
        }

        // Every target weighs the same; the influences and duration are not used.
        public void AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f)
        {
            targets.Add(targetTransform);
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            targets.Clear();
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }

        // The camera moves to the centre of its live targets, keeping its z.
        void LateUpdate()
        {
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach (Transform target in targets)
            {
                if (target == null) continue;
                sum += target.position;
                count++;
            }
            if (count == 0) return;
            MoveCameraInstantlyToPosition(new Vector2(sum.x / count, sum.y / count));
        }
    }
}
