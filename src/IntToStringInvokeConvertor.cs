/*
 * Maps an int to a text using an inspector table, and passes that text to a string UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class IntToStringInvokeConvertor : MonoBehaviour {
    [SerializeField]
    public Pair[] convertTable;

    [SerializeField]
    public OnInvoke onInvoke = new OnInvoke();

    /// <summary>
    /// Searches the table in order and invokes only the first pair whose number matches, so a
    /// duplicate number uses its earliest text. With no match, nothing is invoked.
    /// </summary>
    public void Invoke(int number){
        for (int i = 0; i < convertTable.Length; i++) {
            if (convertTable[i].number == number) {
                onInvoke.Invoke(convertTable[i].text);
                return;
            }
        }
    }

    /// <summary>
    /// A concrete subclass is declared because Unity cannot serialize a generic
    /// UnityEvent&lt;string&gt; field directly.
    /// </summary>
    [System.Serializable]
    public class OnInvoke : UnityEvent<string> {
    }

    [System.Serializable]
    public struct Pair {
        public int number;
        public string text;
    }
}
