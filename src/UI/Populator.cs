using UnityEngine;

namespace UI
{
    /// <summary>
    /// Reuses its children as list rows: each pass activates them in call order, clones the first
    /// child when more rows are needed, and hides the rows a pass did not use.
    /// </summary>
    public class Populator : PeriodicBehavior
    {
        private int m_count;

        public void BeginPopulate()
        {
            m_count = 0;
        }

        public GameObject ActivateOrClone()
        {
            var row = m_count < transform.childCount
                ? transform.GetChild(m_count).gameObject
                : Instantiate(transform.GetChild(0).gameObject, transform);
            m_count++;
            row.SetActive(true);
            return row;
        }

        public T ActivateOrClone<T>() where T : Component
        {
            return ActivateOrClone().GetComponent<T>();
        }

        public void FinishPopulate()
        {
            for (int i = m_count; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
