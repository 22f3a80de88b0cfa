using System;
using System.Collections;
using TMPro;
using UnityEngine;

public static class CUtility {
    public static Vector3 RandomXZ() {
        var val = UnityEngine.Random.insideUnitCircle;
        return new Vector3(val.x, 0, val.y);
    }

    public static Vector3 CalculateParabolicLaunchVelocity(Vector3 launchPos, Vector3 targetPos, Vector3 launchDir) {
        // Displacement from launchPos to targetPos
        var displacement = targetPos - launchPos;

        // Displacement on XZ plane
        var displacementXZ = displacement;
        displacementXZ.y = 0;

        // angle between vertical plane that passes through launch
        // position and target position and angle that the launch
        // trajectory makes with the horizontal plane
        var angle = Vector3.Angle(launchDir, displacementXZ.normalized);

        // formula for v squared
        var speedsqr = (0.5f * -Physics.gravity.y * displacementXZ.sqrMagnitude) /
                       (displacementXZ.magnitude * Mathf.Tan(angle * Mathf.Deg2Rad) + launchPos.y - targetPos.y);

        // velocity of launch 
        var speed = Mathf.Sqrt(speedsqr) / Mathf.Cos(angle * Mathf.Deg2Rad);

        // Launch velocity where velocity is in direction from launchPos to targetPos
        return launchDir * speed;
    }

    public static bool CalculateInterceptDirection(Vector3 startPos, float ourSpeed, Vector3 targetPos, Vector3 targetDir, float targetSpeed, ref Vector3 launchDir)
    {
        //Get the direction from our projectile to target
        var toTarget = targetPos - startPos;

        //If Dot Product ==0  a = 0 and division by zero occurs
        var dotProduct = Vector3.Dot(targetDir, targetDir) * targetSpeed * targetSpeed - ourSpeed * ourSpeed; 
        if (dotProduct == 0) return false;
        
        var b = 2.0f * targetSpeed * Vector3.Dot(targetDir, toTarget); // Quadratic Equation Terms
        var c = Vector3.Dot(toTarget, toTarget);

        // get the smallest positive solution for t because this is the earliest time to hit the target
        float t1 = 0, t2 = 0;
        var quadSolutions = SolveQuadratic(dotProduct, b, c, ref t1, ref t2);
        if (quadSolutions == 0) return false;
        
        float t = 0;
        if (t1 > 0)
        {
            if (t2 < t1 && t2 > 0) {
                t = t2; //t2 is smaller and also valid
            }else {
                t = t1; //t1 is the earliest valid time
            }
        }else if (t2 > 0){
            t = t2; //t1 is negative, only t2 is valid
        }else{
            return false; //Both Negative
        }

        //Calculate position where our projectile and the target will collide
        //This is important because the direction must be calcualted as a point in "world space" geometry
        var hitPoint = targetPos + targetSpeed * targetDir * t;

        //Convert into a direction and return it
        launchDir = (hitPoint - startPos).normalized;
        return true;
    }

    public static int SolveQuadratic(float a, float b, float c, ref float t1, ref float t2) 
    {
        if (a == 0) return 0;

        var a2 = 2 * a;
        var det = b * b - 4 * a * c;
        if (det < 0) return 0;
        
        var det2 = Mathf.Sqrt(det);
        t1 = (-b + det2) / a2;
        t2 = (-b - det2) / a2;

        if (t1 == t2) {
            return 1;   // only one root
        }
        
        return 2;   //two roots
    }

    public static GameObject InstantiateAsChild(GameObject prefab, Transform parent) {
        if (prefab == null || parent == null) return null;
        
        var go = TrashMan.spawn(prefab, parent.position, parent.rotation);
        if (go != null) {
            go.transform.parent = parent;
        }

        return go;
    }

    public static IEnumerator ShakeTransform(Transform tx, float duration, float magnitude, float conservation = 0.5f, float damperStartFraction = 0.75f, bool inverseDamp = false) {
        var elapsed = 0f;
        var originalPos = tx.localPosition;

        while(elapsed < duration) {
            elapsed += Time.deltaTime;
            var fractionComplete = elapsed / duration;

            var damper = 1f - Mathf.Clamp((fractionComplete - damperStartFraction) / (1.01f - Mathf.Clamp01(damperStartFraction)), 0f, 1f);

            if (inverseDamp) {
                damper = 1f - damper;
            }

            var x = UnityEngine.Random.value * 2f - 1;
            var y = UnityEngine.Random.value * 2f - 1;
            x *= magnitude * damper;
            y *= magnitude * damper;
            
            tx.localPosition = Vector3.Lerp(new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z), originalPos, conservation);

            yield return null;
        }

        tx.localPosition = originalPos;
    }

    public static void TMProSetTextSafe(TextMeshPro textComponent, string text) {
        if(textComponent == null) {
            return;
        }

        textComponent.text = text;
    }
}
