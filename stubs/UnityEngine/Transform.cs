// Stand-in for UnityEngine.Transform: the hierarchy with local and world position, rotation and
// scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform m_oParent;
        readonly List<Transform> m_aoChildren = new List<Transform>();
        Vector3 m_vLocalPosition = Vector3.zero;
        Quaternion m_qLocalRotation = Quaternion.identity;
        Vector3 m_vLocalScale = Vector3.one;

        internal void setLocal(Vector3 _vPosition, Quaternion _qRotation, Vector3 _vScale)
        {
            m_vLocalPosition = _vPosition; m_qLocalRotation = _qRotation; m_vLocalScale = _vScale;
        }

        // ---------------------------------------------------------------- hierarchy

        public Transform parent { get { return m_oParent; } set { SetParent(value, true); } }
        public int childCount { get { return m_aoChildren.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int _iIndex) { return m_aoChildren[_iIndex]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_aoChildren).GetEnumerator(); }
        // Gives the place of this transform in the hierarchy, with its local values, to another
        // transform of the same object (a RectTransform added in its place).
        internal void handOver(Transform _oNew)
        {
            _oNew.setLocal(m_vLocalPosition, m_qLocalRotation, m_vLocalScale);
            _oNew.m_oParent = m_oParent;
            if (m_oParent != null) m_oParent.m_aoChildren[m_oParent.m_aoChildren.IndexOf(this)] = _oNew;
            foreach (Transform t in m_aoChildren) { t.m_oParent = _oNew; _oNew.m_aoChildren.Add(t); }
            m_aoChildren.Clear();
            m_oParent = null;
            m_bDestroyed = true;
        }

        public void SetParent(Transform _oParent) { SetParent(_oParent, true); }
        public void SetParent(Transform _oParent, bool _bWorldPositionStays)
        {
            if (ReferenceEquals(_oParent, m_oParent)) return;
            Vector3 vPosition = position; Quaternion qRotation = rotation; Vector3 vScale = lossyScale;
            bool bWasActive = gameObject.activeInHierarchy;
            if (m_oParent != null) m_oParent.m_aoChildren.Remove(this);
            m_oParent = _oParent;
            if (_oParent != null) _oParent.m_aoChildren.Add(this);
            if (_bWorldPositionStays)
            {
                position = vPosition; rotation = qRotation;
                Vector3 vParentScale = _oParent != null ? _oParent.lossyScale : Vector3.one;
                m_vLocalScale = new Vector3(div(vScale.x, vParentScale.x), div(vScale.y, vParentScale.y), div(vScale.z, vParentScale.z));
            }
            if (bWasActive != gameObject.activeInHierarchy) EngineLoop.activateHierarchy(gameObject);
        }
        static float div(float _a, float _b) { return _b == 0 ? _a : _a / _b; }

        /// <summary>
        /// A root transform always gives 0 here, whereas Unity gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() { return m_oParent == null ? 0 : m_oParent.m_aoChildren.IndexOf(this); }
        public void SetSiblingIndex(int _iIndex)
        {
            // A root transform keeps its place here, whereas Unity reorders it among the scene's
            // root objects.
            if (m_oParent == null) return;
            m_oParent.m_aoChildren.Remove(this);
            m_oParent.m_aoChildren.Insert(Mathf.Clamp(_iIndex, 0, m_oParent.m_aoChildren.Count), this);
        }

        public bool IsChildOf(Transform _oParent)
        {
            for (Transform t = this; t != null; t = t.m_oParent) if (ReferenceEquals(t, _oParent)) return true;
            return false;
        }

        // Finds a descendant by name, or by a path of names separated by '/'.
        public Transform Find(string _sPath)
        {
            Transform oCurrent = this;
            foreach (string sName in _sPath.Split('/'))
            {
                oCurrent = oCurrent.m_aoChildren.Find(t => t.name == sName);
                if (oCurrent == null) return null;
            }
            return oCurrent;
        }

        // ---------------------------------------------------------------- local values

        public Vector3 localPosition { get { return m_vLocalPosition; } set { m_vLocalPosition = value; } }
        public Quaternion localRotation { get { return m_qLocalRotation; } set { m_qLocalRotation = value; } }
        public Vector3 localScale { get { return m_vLocalScale; } set { m_vLocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_qLocalRotation.eulerAngles; } set { m_qLocalRotation = Quaternion.Euler(value); } }

        // ---------------------------------------------------------------- world values

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 mLocal = Matrix4x4.TRS(m_vLocalPosition, m_qLocalRotation, m_vLocalScale);
                return m_oParent == null ? mLocal : m_oParent.localToWorldMatrix * mLocal;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return m_oParent == null ? m_vLocalPosition : m_oParent.localToWorldMatrix.MultiplyPoint3x4(m_vLocalPosition); }
            set { m_vLocalPosition = m_oParent == null ? value : m_oParent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return m_oParent == null ? m_qLocalRotation : m_oParent.rotation * m_qLocalRotation; }
            set { m_qLocalRotation = m_oParent == null ? value : Quaternion.Inverse(m_oParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_oParent == null ? m_vLocalScale : Vector3.Scale(m_oParent.lossyScale, m_vLocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public void SetPositionAndRotation(Vector3 _vPosition, Quaternion _qRotation) { position = _vPosition; rotation = _qRotation; }
        public void SetLocalPositionAndRotation(Vector3 _vPosition, Quaternion _qRotation) { m_vLocalPosition = _vPosition; m_qLocalRotation = _qRotation; }

        public Vector3 TransformPoint(Vector3 _v) { return localToWorldMatrix.MultiplyPoint3x4(_v); }
        public Vector3 InverseTransformPoint(Vector3 _v) { return worldToLocalMatrix.MultiplyPoint3x4(_v); }
        public Vector3 TransformDirection(Vector3 _v) { return rotation * _v; }

        // ---------------------------------------------------------------- motion

        public void Translate(Vector3 _vTranslation, Space _eSpace = Space.Self)
        {
            position += _eSpace == Space.Self ? TransformDirection(_vTranslation) : _vTranslation;
        }

        public void Rotate(Vector3 _vEulers, Space _eSpace = Space.Self)
        {
            Quaternion q = Quaternion.Euler(_vEulers);
            if (_eSpace == Space.Self) m_qLocalRotation = m_qLocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float _x, float _y, float _z, Space _eSpace = Space.Self) { Rotate(new Vector3(_x, _y, _z), _eSpace); }
        public void Rotate(Vector3 _vAxis, float _fAngle, Space _eSpace = Space.Self)
        {
            if (_eSpace == Space.Self) m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(_fAngle, _vAxis);
            else rotation = Quaternion.AngleAxis(_fAngle, _vAxis) * rotation;
        }

        public void LookAt(Transform _oTarget) { LookAt(_oTarget.position, Vector3.up); }
        public void LookAt(Transform _oTarget, Vector3 _vWorldUp) { LookAt(_oTarget.position, _vWorldUp); }
        public void LookAt(Vector3 _vWorldPosition) { LookAt(_vWorldPosition, Vector3.up); }
        public void LookAt(Vector3 _vWorldPosition, Vector3 _vWorldUp)
        {
            Vector3 vForward = _vWorldPosition - position;
            if (vForward.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(vForward, _vWorldUp);
        }
    }
}
