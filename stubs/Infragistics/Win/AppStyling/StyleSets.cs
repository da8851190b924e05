// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Collections.Generic;

namespace Infragistics.Win.AppStyling
{
    /// <summary>The state of a UI role that a style applies to.</summary>
    public enum RoleState
    {
        Normal,
        Active
    }

    /// <summary>
    /// The style sets of a style library, by name. Looking up a name that does not exist yields an
    /// empty style set, whose appearances set nothing.
    /// </summary>
    public class StyleSetCollection
    {
        private readonly Dictionary<string, StyleSet> mStyleSets = new Dictionary<string, StyleSet>(StringComparer.OrdinalIgnoreCase);

        public bool Exists(string name)
        {
            return name != null && mStyleSets.ContainsKey(name);
        }

        public StyleSet this[string name]
        {
            get { return GetOrAdd(mStyleSets, name); }
        }

        internal static T GetOrAdd<TKey, T>(Dictionary<TKey, T> items, TKey key) where T : new()
        {
            T item;
            if (!items.TryGetValue(key, out item))
            {
                item = new T();
                items.Add(key, item);
            }
            return item;
        }
    }

    /// <summary>A named set of role styles, e.g. "DashboardTileWidget".</summary>
    public class StyleSet
    {
        public StyleSet()
        {
            RoleStyles = new RoleStyleCollection();
        }

        public RoleStyleCollection RoleStyles { get; private set; }
    }

    /// <summary>The styles of a style set by role name, e.g. "UltraPanel".</summary>
    public class RoleStyleCollection
    {
        private readonly Dictionary<string, RoleStyle> mRoleStyles = new Dictionary<string, RoleStyle>(StringComparer.OrdinalIgnoreCase);

        public RoleStyle this[string roleName]
        {
            get { return StyleSetCollection.GetOrAdd(mRoleStyles, roleName); }
        }
    }

    /// <summary>The style of one role, per state.</summary>
    public class RoleStyle
    {
        public RoleStyle()
        {
            States = new StateStyleCollection();
        }

        public StateStyleCollection States { get; private set; }
    }

    public class StateStyleCollection
    {
        private readonly Dictionary<RoleState, StateStyle> mStates = new Dictionary<RoleState, StateStyle>();

        public StateStyle this[RoleState state]
        {
            get { return StyleSetCollection.GetOrAdd(mStates, state); }
        }
    }

    /// <summary>The appearance of one role in one state.</summary>
    public class StateStyle
    {
        public StateStyle()
        {
            Appearance = new Appearance();
        }

        public Appearance Appearance { get; private set; }
    }
}
