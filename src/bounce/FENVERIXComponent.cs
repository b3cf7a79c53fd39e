using System;
using UnityEngine;

namespace bounce
{
    public enum ePrimitiveReferenceType
    {
        Direct = 0,
        Container,
        ContainerName
    }

    public enum eReferenceType
    {
        Direct = 0,
        Name,
        Container,
        Parents,
        Type,
        Tag,
    }

    /// <summary>
    /// A serialized reference to a component, given directly or found by m_iReference: by object
    /// name or tag (m_sName), on m_oContainer or above it, or by type. It is looked up once, on
    /// initialize or on the first get.
    /// </summary>
    [Serializable]
    public class FENVERIXComponent<T> where T : Component
    {
        public eReferenceType m_iReference;
        public T m_oComponent;
        public string m_sName;
        public GameObject m_oContainer;
        bool m_bInitialized;

        public T get()
        {
            if (!m_bInitialized) initialize();
            return m_oComponent;
        }

        public void initialize()
        {
            m_bInitialized = true;
            switch (m_iReference)
            {
                case eReferenceType.Name:      m_oComponent = GameObject.Find(m_sName)?.GetComponent<T>(); break;
                case eReferenceType.Container: m_oComponent = m_oContainer.GetComponent<T>(); break;
                case eReferenceType.Parents:   m_oComponent = m_oContainer.GetComponentInParent<T>(true); break;
                case eReferenceType.Type:      m_oComponent = UnityEngine.Object.FindFirstObjectByType<T>(); break;
                case eReferenceType.Tag:       m_oComponent = GameObject.FindGameObjectWithTag(m_sName)?.GetComponent<T>(); break;
            }
        }
    }
}
