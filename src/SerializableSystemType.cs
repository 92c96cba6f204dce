/*
 * Stores a System.Type as serializable strings so Unity can save it. On the first access to
 * SystemType it rebuilds the Type from the assembly-qualified name and caches it. Equality
 * compares the resolved Types, and the == operator handles identity and nulls before it calls
 * Equals.
 */
using System;
using UnityEngine;
using Beldera;

/// <summary>
/// A serializeable System.Type wrapper.
/// Contains additional information to retrieve a System.Type by name.
/// </summary>
[Serializable]
public class SerializableSystemType
{
    [SerializeField] private string m_Name;
    [SerializeField] private string m_AssemblyQualifiedName;
    [SerializeField] private string m_AssemblyName;

    /// <summary>
    /// This field is not serialized, so after loading it stays null until SystemType resolves it
    /// again.
    /// </summary>
    private Type m_SystemType;
    public SerializableSystemType(Type _SystemType)
    {
        m_SystemType = _SystemType;
        m_Name = _SystemType.Name;
        m_AssemblyQualifiedName = _SystemType.AssemblyQualifiedName;
        m_AssemblyName = _SystemType.Assembly.FullName;
    }

    public string Name { get { return m_Name; } }
    public string AssemblyQualifiedName { get { return m_AssemblyQualifiedName; } }
    public string AssemblyName { get { return m_AssemblyName; } }

    public Type SystemType
    {
        get
        {
            if (m_SystemType == null && m_AssemblyQualifiedName != null)
            {
                GetSystemType();
            }

            return m_SystemType;
        }
    }
    private void GetSystemType()
    {
        if (m_AssemblyQualifiedName != null)
        {
            // Type.GetType returns null when the type cannot be found, and SystemType then tries
            // again on each access.
            m_SystemType = Type.GetType(m_AssemblyQualifiedName);
        }
    }

    public override string ToString() { return m_Name; }

    public override bool Equals(object obj)
    {
        SerializableSystemType other = obj as SerializableSystemType;
        if (other == null)
        {
            return false;
        }

        return Equals(other);
    }

    public bool Equals(SerializableSystemType _Object)
    {
        // If either side's type does not resolve, the result is false.
        if (_Object.SystemType == null)
        {
            return false;
        }

        return _Object.SystemType.Equals(SystemType);
    }

    public static bool operator ==(SerializableSystemType a, SerializableSystemType b)
    {
        // Covers both arguments being null and both being the same instance.
        if (System.Object.ReferenceEquals(a, b))
        {
            return true;
        }

        // Casting to object avoids recursing back into this operator.
        if ((object)a == null || (object)b == null)
        {
            return false;
        }

        return a.Equals(b);
    }
    public static bool operator !=(SerializableSystemType a, SerializableSystemType b)
    {
        return !(a == b);
    }
}
