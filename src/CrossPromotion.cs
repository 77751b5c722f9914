/*
 * Keeps cross-promotion entries and two reward switches, reachable through the static instance
 * that Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossPromotion : MonoBehaviour
{
    public static CrossPromotion instance;

    public List<CPdata> CPdatas = new List<CPdata>();
    public bool RwrdRatingEnabled;
    public bool RwrdInstallEnabled;

    void Awake()
    {
        instance = this;
    }
}
