/*
 * Builds a repeatable nickname from an id by hashing it into a list of semicolon-separated names
 * and appending a number.
 */
using UnityEngine;
namespace Beldera.Gameserver
{
    public class NicknameGenerator : Singleton<NicknameGenerator>
    {
        private string[] randomNames;

        [SerializeField] public string defaultNames;

        public string CSVNames {
            get {
                return this.defaultNames;
            }
            set {
                this.defaultNames = value;
                this.randomNames = value.Split(';');
            }
        }

        public void Awake()
        {
            // Names already set through CSVNames before Awake are kept.
            if (this.randomNames == null || this.randomNames.Length == 0)
            {
                this.randomNames = this.defaultNames.Split(';');
            }
        }

        public string GetName(string id)
        {
            int index = Mathf.Abs(Animator.StringToHash(id));
            // For example, a hash magnitude of 12345 with four names picks the second name and
            // appends 345.
            return randomNames[index % randomNames.Length] + " " + (index % 1000);
        }
    }
}
