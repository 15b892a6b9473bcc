/*
 * Groups the inspector-assigned text components for PC and mobile hardware requirements into two
 * serializable nested classes, Pc and Mobile, held by two fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public class SystemRequirements : MonoBehaviour
{
    [SerializeField] private Pc _pc;
    [SerializeField] private Mobile _mobile;

    [System.Serializable]
    private class Pc
    {
        /// <summary>
        /// These strings are private and lack SerializeField, so Unity does not save them; only the
        /// text references below are serialized.
        /// </summary>
        private string _cpu;
        private string _memory;
        private string _graphics;

        [SerializeField] private TextMeshProUGUI _cpuText;
        [SerializeField] private TextMeshProUGUI _memoryText;
        [SerializeField] private TextMeshProUGUI _graphicsText;
    }


    [System.Serializable]
    private class Mobile
    {
        private string _info;
        private string _cpu;
        private string _memory;
        private string _graphics;

        [SerializeField] private TextMeshProUGUI _cpuText;
        [SerializeField] private TextMeshProUGUI _memoryText;
        [SerializeField] private TextMeshProUGUI _graphicsText;
    }
}
