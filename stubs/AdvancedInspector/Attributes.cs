// Stand-in for Advanced Inspector's attributes and runtime types (written from the game's calls; editor-only markers with no effect at run time).
using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    public enum RestrictDisplay { DropDown, Toolbox }

    public delegate void GenericEventHandler();

    public interface IDataChanged
    {
        void DataChanged();
        event GenericEventHandler OnDataChanged;
    }

    /// <summary>
    /// Unity's serializer does not store Dictionary contents, so this stub keeps no entries through
    /// serialization, unlike the library's UDictionary, which is built to be serialized.
    /// </summary>
    [Serializable]
    public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }

    [AttributeUsage(AttributeTargets.All)]
    public class InspectAttribute : Attribute
    {
        public InspectAttribute() { }
        public InspectAttribute(int priority) { Priority = priority; }
        public InspectAttribute(string condition) { Condition = condition; }
        public InspectAttribute(string condition, int priority) { Condition = condition; Priority = priority; }
        public string Condition { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute
    {
        public ReadOnlyAttribute() : this(true) { }
        public ReadOnlyAttribute(bool condition) { Condition = condition; }
        public bool Condition { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { Name = name; }
        public GroupAttribute(string name, int priority) { Name = name; Priority = priority; }
        public GroupAttribute(string name, float r, float g, float b, float a) { Name = name; Color = new[] { r, g, b, a }; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public float[] Color { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public ExpandableAttribute() : this(true) { }
        public ExpandableAttribute(bool expandable) { Expandable = expandable; }
        public bool Expandable { get; set; }
        public bool AlwaysExpanded { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RestrictAttribute : Attribute
    {
        public RestrictAttribute(string methodName) : this(methodName, RestrictDisplay.DropDown) { }
        public RestrictAttribute(string methodName, RestrictDisplay display) { MethodName = methodName; Display = display; }
        public string MethodName { get; set; }
        public RestrictDisplay Display { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CollectionAttribute : Attribute
    {
        public CollectionAttribute() { }
        public CollectionAttribute(bool sortable) { Sortable = sortable; }
        public bool Sortable { get; set; }
        public bool AlwaysExpanded { get; set; }
        public int MaxDisplayedItems { get; set; }
        public Type EnumType { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class BackgroundAttribute : Attribute
    {
        public BackgroundAttribute(float r, float g, float b, float a) { Color = new[] { r, g, b, a }; }
        public float[] Color { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsParentAttribute : Attribute
    {
        public DisplayAsParentAttribute(bool hideParent) { HideParent = hideParent; }
        public bool HideParent { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
        public DescriptorAttribute(string name, string description) { Name = name; Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CreateDerivedAttribute : Attribute
    {
        public CreateDerivedAttribute(bool value) { Value = value; }
        public bool Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class NoPickerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public AdvancedInspectorAttribute(bool inspectDefaultItems, bool showScript) { InspectDefaultItems = inspectDefaultItems; ShowScript = showScript; }
        public bool InspectDefaultItems { get; set; }
        public bool ShowScript { get; set; }
    }
}
