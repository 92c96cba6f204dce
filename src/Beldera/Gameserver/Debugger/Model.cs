/*
 * Plain serialisable shapes that JsonUtility fills from the debug server's login, category and
 * report responses. Categories and Reports wrap arrays because JsonUtility cannot parse a
 * top-level JSON array. A report's votes hold user names, which the report views match against the
 * local user to decide whether a vote is added or withdrawn.
 */
using UnityEngine;

namespace Beldera.Gameserver.Debugger {
    [System.Serializable]
    public class User {
        public int id;
        public bool allowed;
        public string internal_description;
    }

    [System.Serializable]
    public class Categories {
        public Category[] categories;
    }

    [System.Serializable]
    public class Category {
        public int id;
        public string name;
    }

    [System.Serializable]
    public class Reports {
        public Report[] reports;
    }

    [System.Serializable]
    public class Report {
        public int id;
        public string name;
        public string text;
        public string author;
        public string date;
        public int category;
        public bool important;
        public string status;
        public string[] votes;
        public string[] screenshots;

        //Get color for status text
        public Color GetStatusColor() {
            // Exact, case-sensitive match: solved gives dark green, solving gives orange, and any
            // other status gives dark red; status must not be null.
            if(status.Equals("solved"))
                return new Color(0, 0.5f, 0);
            if(status.Equals("solving"))
                return new Color(1, 0.5f, 0);
            return new Color(0.7f, 0, 0);
        }
    }

    [System.Serializable]
    public class LoginInfo {
        [SerializeField]
        public User tester;
        public bool allowed;
        public string error;
    }
}
