/*
 * Draws one trade route link as a line between two nodes, together with its mouse and blocking
 * colliders. Attach stores the two nodes, registers this link as A's next link and B's previous
 * link, and lays out the geometry. Each node setter moves the display radius subscription, so a
 * radius change on either node runs UpdatePosition again. ResetForPool clears both nodes, which
 * drops those subscriptions. Every frame, Update copies each node's line start color onto this
 * line's ends.
 */
using System;
using UnityEngine;

namespace UI.Field
{
    public class TradeRouteLinkDisplay : PeriodicBehavior
    {
        private TradeRouteNode m_nodeA;
        /// <summary>
        /// The setter always removes the handler from the old node before adding it to the new one,
        /// so this link listens to at most the two nodes it currently joins.
        /// </summary>
        private TradeRouteNode NodeA
        {
            get { return m_nodeA; }
            set
            {
                if (m_nodeA != value)
                {
                    if (m_nodeA)
                    {
                        m_nodeA.OnDisplayRadiusChanged -= this.OnNodeRadiusChanged;
                    }

                    this.m_nodeA = value;

                    if (m_nodeA)
                    {
                        m_nodeA.OnDisplayRadiusChanged += this.OnNodeRadiusChanged;
                    }
                }
            }
        }

        private TradeRouteNode m_nodeB;
        private TradeRouteNode NodeB
        {
            get { return m_nodeB; }
            set
            {
                if (m_nodeB != value)
                {
                    if (m_nodeB)
                    {
                        m_nodeB.OnDisplayRadiusChanged -= this.OnNodeRadiusChanged;
                    }

                    this.m_nodeB = value;

                    if (m_nodeB)
                    {
                        m_nodeB.OnDisplayRadiusChanged += this.OnNodeRadiusChanged;
                    }
                }
            }
        }


        [SerializeField]
        private BoxCollider2D m_mouseCollider;
        [SerializeField]
        private BoxCollider2D m_blockingCollider;

        private LineRenderer m_lineRenderer;

        protected override void Awake()
        {
            base.Awake();
            m_lineRenderer = this.GetComponent<LineRenderer>();
        }

        protected override void Update()
        {
            base.Update();
            // Reads both nodes unguarded, so it expects Attach to have been called; the line
            // shades from A's color at its start to B's color at its end.
            m_lineRenderer.startColor = this.NodeA.LineRenderer.startColor;
            m_lineRenderer.endColor = this.NodeB.LineRenderer.startColor;
        }

        /// <summary>
        /// Setting both nodes to null goes through the setters, which unhook the radius handlers
        /// before the object goes back to the pool.
        /// </summary>
        public void ResetForPool()
        {
            this.NodeA = null;
            this.NodeB = null;
        }

        /// <summary>
        /// Order matters: A becomes the node this link leaves and B the node it enters, matching
        /// the NextLink and PreviousLink assignments below.
        /// </summary>
        public void Attach(TradeRouteNode a, TradeRouteNode b)
        {
            if (a == b)
            {
                throw new InvalidOperationException("Cannot link a node to itself");
            }

            this.NodeA = a;
            this.NodeB = b;
            a.NextLink = this;
            b.PreviousLink = this;
            this.UpdatePosition();
        }

        /// <summary>
        /// Only the blocking collider is toggled; the mouse collider stays as configured.
        /// </summary>
        public void SetBlocking(bool state)
        {
            if (m_blockingCollider != null)
            {
                m_blockingCollider.enabled = state;
            }
        }

        private void OnNodeRadiusChanged(TradeRouteNode sender, float radius)
        {
            this.UpdatePosition();
        }

        public void UpdatePosition()
        {
            TradeRouteNode aNode = this.NodeA;
            TradeRouteNode bNode = this.NodeB;

            if (aNode == null)
            {
                Debug.LogError("TradeRouteLinkDisplay Node A is missing.", this);
                return;
            }

            if (bNode == null)
            {
                Debug.LogError("TradeRouteLinkDisplay Node B is missing.", this);
                return;
            }

            LineRenderer lineRenderer = this.GetComponent<LineRenderer>();

            Vector3 direction = (bNode.transform.position - aNode.transform.position);
            float centerDistance = direction.magnitude;
            // Coincident nodes give a zero direction instead of a division by zero, so both ends
            // collapse onto the node centres.
            direction = centerDistance > 0 ? direction/centerDistance : Vector3.zero;
            
            Vector3 posA = aNode.transform.position + direction*aNode.DisplayRadius;
            Vector3 posB = bNode.transform.position - direction*bNode.DisplayRadius;

            // Angle of the A-to-B segment in radians, measured from the x axis; it becomes a
            // rotation around z below.
            float angle = Mathf.Atan2(posB.y - posA.y, posB.x - posA.x);

            float width = (posA - posB).magnitude;

            // The object sits at posA and is rotated to face posB, so the second line point only
            // needs an x offset equal to the edge-to-edge length.
            this.transform.position = posA;
            this.transform.rotation = Quaternion.AngleAxis(Mathf.Rad2Deg*angle, Vector3.forward);
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(1, new Vector3(width, 0, 0));

            // Distance between the two planet surfaces, which is longer than the drawn line
            // whenever a display radius exceeds its planet radius.
            float actualDistance = centerDistance - aNode.PlanetRadius - bNode.PlanetRadius;
            // The collider centre sits at the midpoint of the surface gap, measured from posA:
            // half the gap, minus the distance between A's surface and posA.
            float actualOffset = actualDistance/2f - (aNode.DisplayRadius - aNode.PlanetRadius);

            if (m_mouseCollider != null)
            {
                Vector3 size = m_mouseCollider.size;
                size.x = actualDistance;
                m_mouseCollider.size = size;
                m_mouseCollider.offset = new Vector2(actualOffset, 0);
            }

            if (m_blockingCollider != null)
            {
                // The Vector2 size is widened to Vector3, its x is replaced, and it is narrowed
                // back on assignment, so y keeps its configured value.
                Vector3 size = m_blockingCollider.size;
                size.x = actualDistance;
                m_blockingCollider.size = size;
                m_blockingCollider.offset = new Vector2(actualOffset, 0);
            }
        }
    }
}
