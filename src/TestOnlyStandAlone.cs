/*
 * Holds a message string, a header string and a static showed flag shared by all instances.
 */
using UnityEngine;
using UnityEngine.UI;
using Beldera;

public class TestOnlyStandAlone : MonoBehaviour
{
    public string message;
    public string header;

    static public bool showed;
}
