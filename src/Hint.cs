/*
 * A storable record holding one hint's text, read by HintBulb.
 */
using Beldera.JSONBase;
using UnityEngine;
public class Hint : Storable
{
    public string text;
}
