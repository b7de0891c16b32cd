/*
 * Holds a text code string and has no behaviour of its own.
 */
using UnityEngine;

public class XLabelTextCode : MonoBehaviour {


    public string code;
}
