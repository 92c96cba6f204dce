/*
 * Publishes the real time since startup as a global shader float every frame, in edit mode too, so
 * any shader can read it under shaderVariableName.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[ExecuteInEditMode]
public class ShaderGlobalTime : MonoBehaviour
{
    [NonSerialized, ReadOnly, Inspect]
    public float time;

    int shaderVariableId;
    public string shaderVariableName = "_GameTime";

    public void OnEnable()
    {
        shaderVariableId = Shader.PropertyToID(shaderVariableName);
    }

    public void OnDisable()
    {
    }

    public void Update()
    {
        time = Time.realtimeSinceStartup;
        Shader.SetGlobalFloat(shaderVariableName, time);
    }
}
