/*
 * MonoBehaviour that holds a static id-to-asset manifest shared by all instances, plus an
 * inspector array of customization assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomizationManager : MonoBehaviour
{
    #region Member
    public static Dictionary<string, CustomizationData> manifest = new Dictionary<string, CustomizationData>();
    
    [Header("TEMPORARY CUSTOMIZATION DATA")]
    [SerializeField]
    public CustomizationData[] customizationData;
    #endregion
}
