using AdvancedInspector;
using System;
using UnityEngine;

/// <summary>
/// Blends a list of camera setups. Each read-only property returns the field from
/// camera[exactCamera] when exactCamera is 0 or more. Otherwise it interpolates that field across
/// the array by blend from 0 to 1, with the setups evenly spaced. fov is computed from the blended
/// focal length for a sensor height of 24. cameraOfsset is multiplied by offsetAmount when the
/// CircleCamera instance has offsetByDirection set.
/// </summary>
[Serializable]
public class CameraSetup {
    public float distance;
    public float height;
    public float horizontal;
    public float angle;
    public float cameraOfsset;
    public float fov;

    public float focalLength;
}

[Serializable]
public class CameraSetupBlender {
    public CameraSetup[] camera;

    [ReadOnly]
    [Inspect]
    public float distance {
        get {
            if (exactCamera >= 0) return camera[exactCamera].distance;

            float[] o = new float[camera.Length];
            for (int i = 0; i < camera.Length; i++) {
                o[i] = camera[i].distance;
            }
            return blendFloat(blend, o);
        }
    }

    [ReadOnly]
    [Inspect]
    public float height {
        get {
            if (exactCamera >= 0) return camera[exactCamera].height;

            float[] o = new float[camera.Length];
            for (int i = 0; i < camera.Length; i++) {
                o[i] = camera[i].height;
            }
            return blendFloat(blend, o);
        }
    }

    [ReadOnly]
    [Inspect]
    public float angle {
        get {
            if (exactCamera >= 0) return camera[exactCamera].angle;

            float[] o = new float[camera.Length];
            for (int i = 0; i < camera.Length; i++) {
                o[i] = camera[i].angle;
            }
            return blendFloat(blend, o);
        }
    }

    [ReadOnly]
    [Inspect]
    public float cameraOfsset {
        get {
            float mult = CircleCamera.Instance.offsetByDirection ? offsetAmount : 1;

            if (exactCamera >= 0) return mult*camera[exactCamera].cameraOfsset;
            
            float[] o = new float[camera.Length];
            for (int i = 0; i < camera.Length; i++) {
                o[i] = camera[i].cameraOfsset;
            }
            return mult*blendFloat(blend, o);
        }
    }

    [ReadOnly]
    [Inspect]
    public float fov
    {
        get
        {
            float actualLength;

            if (exactCamera >= 0) actualLength = camera[exactCamera].focalLength;
            else
            {
                float[] o = new float[camera.Length];
                for (int i = 0; i < camera.Length; i++)
                {
                    o[i] = camera[i].focalLength;
                }

                actualLength = blendFloat(blend, o);
            }

            var ccdsizey = 24;
            // Example: focal length 50 gives m = 0.24 and atan ≈ 0.2355 rad, so fov ≈ 27°.
            double m = ccdsizey / (2.0 * actualLength);
            double atan = Math.Atan(m);
            

            
            return (float)(2 * Mathf.Rad2Deg * atan);
        }
    }

    [ReadOnly]
    [Inspect]
    public float horizontal {
        get {
            if (exactCamera >= 0) return camera[exactCamera].horizontal;

            float[] o = new float[camera.Length];
            for (int i = 0; i < camera.Length; i++) {
                o[i] = camera[i].horizontal;
            }
            return blendFloat(blend, o);
        }
    }

    public float blend;
    /// <summary>
    /// A negative exactCamera selects blending by blend; any other value must be a valid array
    /// index.
    /// </summary>
    public int exactCamera;

    public float targetBlend;
    public float initHeight = 10;
    public float blendDuration = 1;
    public float offsetAmount = 1;
    
    float blendFloat(float amount, params float[] numbers) {
        // blend is expected in 0..1. Example with 3 values and amount 0.75: 1.5 gives first = 1,
        // and the result is the midpoint of values 1 and 2.
        int first = Mathf.FloorToInt(amount * (numbers.Length-1));
    
        float a = numbers[first];
        // At amount 1 the index is the last one, which has no next value, so it is returned as is.
        if (first == numbers.Length-1) return numbers[first];
    
        float b = numbers[first+1];
    
        float n = (amount*(numbers.Length-1))-first;
        return Mathf.Lerp (a, b, n);
    }
    
}
