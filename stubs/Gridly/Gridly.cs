// Stand-in for the Gridly localization plug-in's local side: the project's grids of records with
// one cell per language, read without any server. The host or a test fills the project.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Gridly.Internal;

namespace Gridly
{
    public class Project : ScriptableObject
    {
        static Project s_oSingleton;
        public static Project singleton
        {
            get { if (s_oSingleton == null) s_oSingleton = CreateInstance<Project>(); return s_oSingleton; }
            set { s_oSingleton = value; }
        }

        public List<Grid> grids = new List<Grid>();
        public List<LangSupport> langSupports = new List<LangSupport>();
        public LangSupport targetLanguage = new LangSupport();
        public UnityEvent m_oOnLanguageChanged = new UnityEvent();

        /// <summary>The language of that code becomes the target and the listeners are told; an
        /// unknown code changes nothing.</summary>
        public void SetChosenLanguageCode(string _sCode)
        {
            LangSupport oLanguage = langSupports.Find(o => o.name == _sCode);
            if (oLanguage == null) return;
            targetLanguage = oLanguage;
            m_oOnLanguageChanged.Invoke();
        }
    }

    public static class GridlyLocal
    {
        /// <summary>The target language's text of the record, or "" when there is none.</summary>
        public static string GetStringData(string _sGrid, string _sCategory, string _sKey)
        {
            Project oProject = Project.singleton;
            foreach (Grid oGrid in oProject.grids)
            {
                if (oGrid.nameGrid != _sGrid) continue;
                Record oRecord = oGrid.records.Find(o => o.pathTag == _sCategory && o.recordID == _sKey);
                Cell oCell = oRecord?.cells.Find(o => o.columnID == oProject.targetLanguage.name);
                if (oCell != null) return oCell.value;
            }
            return "";
        }
    }
}

namespace Gridly.Internal
{
    [Serializable]
    public class Grid
    {
        public string nameGrid;
        public List<Record> records = new List<Record>();
    }

    [Serializable]
    public class Record
    {
        public string recordID;
        public string pathTag;
        public List<Cell> cells = new List<Cell>();
    }

    /// <summary>One language's text of a record; columnID is the language code.</summary>
    [Serializable]
    public class Cell
    {
        public string columnID;
        public string value;
    }

    [Serializable]
    public class LangSupport
    {
        public string name;
    }

    /// <summary>What a change to a record does; the plug-in's editor sets it.</summary>
    public enum ActionRecord
    {
    }

    /// <summary>A parsed JSON document; the parsing is System.Text.Json's.</summary>
    public class JSONNode
    {
        public readonly System.Text.Json.Nodes.JsonNode m_oNode;
        JSONNode(System.Text.Json.Nodes.JsonNode _oNode) { m_oNode = _oNode; }
        public static JSONNode Parse(string _sJson) { return new JSONNode(System.Text.Json.Nodes.JsonNode.Parse(_sJson)); }
    }
}
