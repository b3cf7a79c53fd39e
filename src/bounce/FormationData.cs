/*
 * Holds a team formation as player spots on a 3 by 3 grid of court zones, in normalized court
 * units where the court spans -0.5..0.5 in x and z. Each zone keeps an attack and a defense spot
 * per player. interpolatePositions finds the ball's zone and three neighbours and blends their
 * spots by distance into player positions, reusing m_aoIData as scratch on every call. Editing
 * methods change the stored spots, and after m_playersInCourt changes, UpdateMaxFormationPositions
 * resizes every zone to match. Static helpers convert between normalized positions, grid
 * coordinates and zone indices, where index = y * 3 + x.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace bounce
{
    public class FormationData : ScriptableObject
    {
        /// <summary>
        /// Bit flags, so X and Z can be combined; interpolatePositions tests each bit on its own.
        /// </summary>
        [Flags]
        public enum Mirror
        {
            None = 0,
            X = 0x01,
            Z = 0x02
        }

        /// <summary>
        /// Bit i of an attack mask puts player i on his attack spot (see interpolatePositions).
        /// </summary>
        [Flags]
        public enum AttackMovement
        {
            NONE = 0,
            /// <summary>
            /// ~0 sets every bit, so this mask puts every player on his attack spot.
            /// </summary>
            ALL = ~0
        }

        /// <summary>
        /// Static switch read by randomize; when false, randomize leaves every position untouched.
        /// </summary>
        static private bool ENABLE_RANDOMIZE = true;

        /// <summary>
        /// Zone indices run 0..8 row by row; cell (x, y) has index y * 3 + x.
        /// </summary>
        public static readonly Vector2Int ZONES_MAX = new Vector2Int(3, 3);
        public static readonly int ZONES_INDEX_MAX = ZONES_MAX.x * ZONES_MAX.y;
        /// <summary>
        /// In normalized court units each zone is 1/3 wide and 1/3 deep.
        /// </summary>
        public static readonly Vector3 ZONE_SIZE  = new Vector3(1.0f / ZONES_MAX.x, 25.0f, 1.0f / ZONES_MAX.y);
        // zone that is used as auto formation template
        public static readonly Vector2Int AUTO_ZONE = new Vector2Int(ZONES_MAX.x / 2, ZONES_MAX.y / 2);
        // fraction of ZONE_SIZE
        public static readonly Vector2Int ZONE_RESOLUTION = new Vector2Int(5, 5);
        /// <summary>
        /// Each zone is 5 by 5 blocks, so a snapping block is 1/3 / 5 = 1/15 of the court in x and
        /// z.
        /// </summary>
        public static readonly Vector2    BLOCK_SIZE = new Vector2(1.0f / ZONES_MAX.x/ ZONE_RESOLUTION.x, 1.0f / ZONES_MAX.y / ZONE_RESOLUTION.y);
        /// <summary>
        /// With the 3 by 3 grid this is 1 * 3 + 1 = 4, the centre zone.
        /// </summary>
        public static readonly int        AUTO_ZONE_INDEX = AUTO_ZONE.y * ZONES_MAX.x + AUTO_ZONE.x;
        public const int                  POSITIONS_MAX = 5; // Note: number of players ´+ ball boy

        // <left, right>
        public static readonly Pair<int, int>[] m_aoMirroredPlayers = new Pair<int, int>[] // excluded ball boy!
        {
        };
        // <left, right>
        public static readonly Pair<int, int>[] m_aoMirroredZones = new Pair<int, int>[]
        {
            new Pair<int,int>( 0, 6 ),
            new Pair<int,int>( 1, 7 ),
            new Pair<int,int>( 2, 8 ),
        };

        public const float ZONE_HEIGHT = 25.0f;

        /// <summary>
        /// setPosition ignores player indices at or above this count, and
        /// UpdateMaxFormationPositions resizes every zone's spot arrays to it.
        /// </summary>
        public int m_playersInCourt;
        public Zone[] m_aoZones;
        public Vector3 m_vAttackOffset;     // Offset for all attacking positions relative to the main position.
        public Vector3 m_vDefenseOffset;    // Offset for all defending positions relative to the main position.
        /// <summary>
        /// Holds the four zones and weights that interpolatePositions blends; every call overwrites
        /// it, and it must keep exactly four entries.
        /// </summary>
        public InterpolationData[] m_aoIData = new InterpolationData[4];
        /// <summary>
        /// Bit i is set for each player index listed in m_aoMirroredPlayers; only the parameterless
        /// constructor fills it, and it is not saved with the asset.
        /// </summary>
        [NonSerialized]
        private int m_iMirrorPlayerMask;

        // positions can differ based on context of game
        [Serializable]
        public class Zone
        {
            /// <summary>
            /// The y extent is 1 but toNormalized sets y to 0, so only x and z decide containment.
            /// </summary>
            public Bounds m_oBounds;        // position relative to court, normalized range: -0.5 .. 0.5.
            public Vector3[] m_aoAttack = new Vector3[POSITIONS_MAX];  // array containing max players-1
            public Vector3[] m_aoDefense = new Vector3[POSITIONS_MAX]; // "

            /// <summary>
            /// Example: cell (0,0) gets size (1/3, 1, 1/3) and centre (1/6, 0, 1/6), shifted by
            /// -0.5 to (-1/3, 0, -1/3), so its min corner is (-0.5, -0.5, -0.5).
            /// </summary>
            public Zone(Vector2Int coordinates)
            {
                Vector3 v3Size = new Vector3(1.0f / ZONES_MAX.x, 1.0f, 1.0f / ZONES_MAX.y);
                Vector3 v3Center = new Vector3((coordinates.x * v3Size.x + v3Size.x * 0.5f), 0.0f, (coordinates.y * v3Size.z + v3Size.z * 0.5f));
                v3Center -= new Vector3(0.5f, 0.0f, 0.5f);
                m_oBounds = new Bounds(v3Center, v3Size);

                for (int i = 0; i < m_aoAttack.Length; i++)
                {
                    // Default spots form a line at x = -0.1 with z from -0.4 (i = 0) to 0.4 (i =
                    // 4) in steps of 0.2, each snapped to a block centre; defense starts equal to
                    // attack.
                    m_aoAttack[i] = new Vector3(-0.1f, 0.0f, (float)i / (4.0f + 1.0f) - 0.5f + 0.1f);
                    m_aoAttack[i] = alignPositionToBlocks(m_aoAttack[i], m_oBounds.min);
                    m_aoDefense[i] = m_aoAttack[i];
                }
            }

            /// <summary>
            /// Leaves the bounds at their default; autoFormation fills the bounds and arrays itself
            /// after using it.
            /// </summary>
            public Zone() { }

            /// <summary>
            /// Shrinking drops the highest player indices; growing keeps existing spots and fills
            /// the new ones with the default line formula. Example: growing from 5 to 6 adds index
            /// 5 at z = 5/5 - 0.5 + 0.1 = 0.6 before snapping, with defense equal to attack.
            /// </summary>
            public void UpdateMaxFormationPositions(int maxPositions)
            {
                Vector3[] aoAttack = new Vector3[maxPositions];
                Vector3[] aoDefense = new Vector3[maxPositions];
                int toCopy = maxPositions < m_aoAttack.Length ? maxPositions : m_aoAttack.Length;
                Array.Copy(m_aoAttack, aoAttack, toCopy);
                Array.Copy(m_aoDefense, aoDefense, toCopy);

                // if we are adding additional positons, initialize them to something other than zero.
                if (maxPositions > m_aoAttack.Length)
                {
                    for (int i = m_aoAttack.Length; i < maxPositions; i++)
                    {
                        aoAttack[i] = InitializeNewFormationPosition(i);
                        aoDefense[i] = aoAttack[i];
                    }
                }

                // The zone's arrays end up with exactly maxPositions entries.
                m_aoAttack = new Vector3[maxPositions];
                m_aoDefense = new Vector3[maxPositions];
                Array.Copy(aoAttack, m_aoAttack, maxPositions);
                Array.Copy(aoDefense, m_aoDefense, maxPositions);
            }

            private Vector3 InitializeNewFormationPosition(int positionNum)
            {
                return alignPositionToBlocks(new Vector3(-0.1f, 0.0f, (float)positionNum / (4.0f + 1.0f) - 0.5f + 0.1f), m_oBounds.min);
            }

            /// <summary>
            /// Scales a world-space offset from the court by the court size into normalized units,
            /// then tests it against the zone bounds.
            /// </summary>
            public bool isEntityInZone(Vector3 _v3EntityPosition, Vector3 _v3CourtSize)
            {
                Vector3 v3NormalizedCourtPosition = toNormalized(_v3EntityPosition, _v3CourtSize);
                return m_oBounds.Contains(v3NormalizedCourtPosition);
            }

            public void DebugDraw(Vector3 _v3CourtPosition, Vector3 _v3CourtSize, Color _oColor)
            {
                // The court position is added to the normalized centre before both are scaled by
                // the court size; the box size is 2 * extents scaled the same way, with y set to
                // 0.
                Bounds oZoneBounds = new Bounds(fromNormalized(m_oBounds.center + _v3CourtPosition, _v3CourtSize), fromNormalized(2.0f * m_oBounds.extents, _v3CourtSize));
                DebugExtension.DrawBounds(oZoneBounds, _oColor);
            }
        }

        public struct InterpolationData
        {
            public int m_iZoneIndex;
            public float m_fWeight;
        }

        public FormationData(int playersInCourt)
        {
        }

        // This is used when building a formation from scratch (as is done within the formation editor)
        public FormationData()
        {
            // Builds all nine zones; in-range coordinates give index y * 3 + x without clamping.
            m_aoZones = new Zone[ZONES_INDEX_MAX];

            for (int y = 0; y < ZONES_MAX.y; ++y)
            {
                for (int x = 0; x < ZONES_MAX.x; ++x)
                {
                    Vector2Int v2Coord = new Vector2Int(x, y);
                    int iIndex = getZoneIndexFor(v2Coord, false);
                    m_aoZones[iIndex] = new Zone(v2Coord);
                }
            }

            // Sets the mirror bit for every player found on either side of a pair in
            // m_aoMirroredPlayers.
            for (int i = 0; i < POSITIONS_MAX; i++)
            {
                if (getMirrored(i, m_aoMirroredPlayers, true).HasValue)
                {
                    m_iMirrorPlayerMask |= 1 << i;
                }
            }

            m_playersInCourt = POSITIONS_MAX;
        }

        /// <summary>
        /// Snaps x and z to the centre of their block, measured from zoneMin. The cast truncates
        /// toward zero, so the half block is added with the offset's sign; Mathf.Sign(0) is 1.
        /// Example on z: -0.4 with zoneMin.z = -0.5 gives 0.1, and 0.1 * 15 = 1.5 truncates to
        /// block 1. Then 1/15 + 1/30 = 0.1, which maps back to -0.4. A zone is exactly five blocks
        /// wide, so block edges line up across zones.
        /// </summary>
        private static Vector3 alignPositionToBlocks(Vector3 position, Vector3 zoneMin)
        {
            position -= zoneMin;

            float fSign = Mathf.Sign(position.x);
            position.x = (int)(position.x / BLOCK_SIZE.x);
            position.x *= BLOCK_SIZE.x;
            position.x += BLOCK_SIZE.x * 0.5f * fSign;

            fSign = Mathf.Sign(position.z);
            position.z = (int)(position.z / BLOCK_SIZE.y);
            position.z *= BLOCK_SIZE.y;
            position.z += BLOCK_SIZE.y * 0.5f * fSign;

            position += zoneMin;

            return position;
        }

        /// <summary>
        /// Uses zone zoneIndex's min corner as the grid origin; zoneIndex must be 0..8.
        /// </summary>
        public Vector3 alignPositionToBlocks(Vector3 position, int zoneIndex)
        {
            return alignPositionToBlocks(position, m_aoZones[zoneIndex].m_oBounds.min);
        }

        /// <summary>
        /// Copies bounds and spots zone by zone and expects both formations to have the same zone
        /// count. Each spot array keeps its own length and takes the shorter count, so
        /// m_playersInCourt may differ from the array lengths until UpdateMaxFormationPositions
        /// runs. The offsets stay unchanged.
        /// </summary>
        public void copyDataFrom(FormationData other)
        {
            for (int iZone = 0; iZone < m_aoZones.Length; ++iZone)
            {
                m_aoZones[iZone].m_oBounds = other.m_aoZones[iZone].m_oBounds;
                Array.Copy(other.m_aoZones[iZone].m_aoAttack, m_aoZones[iZone].m_aoAttack, Mathf.Min(m_aoZones[iZone].m_aoAttack.Length, other.m_aoZones[iZone].m_aoAttack.Length));
                Array.Copy(other.m_aoZones[iZone].m_aoDefense, m_aoZones[iZone].m_aoDefense, Mathf.Min(m_aoZones[iZone].m_aoDefense.Length, other.m_aoZones[iZone].m_aoDefense.Length));
            }

            name = other.name;
            m_playersInCourt = other.m_playersInCourt;
        }

        /// <summary>
        /// Clamping maps positions off the court to the nearest edge zone.
        /// </summary>
        public Zone getZoneFor(Vector3 positionRelative)
        {
            return m_aoZones[getZoneIndexFor(positionRelative)];
        }

        // get the zone index that can be used to access the m_aoZone-array
        public static int getZoneIndexFor(Vector3 positionRelative, bool bClamp = true)
        {
            return getZoneIndexFor(getZoneCoordsFor(positionRelative, bClamp), bClamp);
        }
        /// <summary>
        /// With bClamp, coordinates are pulled into 0..2; without it, cells off the grid give -1.
        /// Example: (2,1) gives 5; (3,0) without clamping gives -1.
        /// </summary>
        public static int getZoneIndexFor(Vector2Int vCoords, bool bClamp = true)
        {
            if (bClamp)
            {
                vCoords.x = Mathf.Clamp(vCoords.x, 0, ZONES_MAX.x - 1);
                vCoords.y = Mathf.Clamp(vCoords.y, 0, ZONES_MAX.y - 1);
            }
            return (vCoords.x >= 0 && vCoords.x < ZONES_MAX.x && vCoords.y >= 0 && vCoords.y < ZONES_MAX.y) ? (vCoords.y * ZONES_MAX.x + vCoords.x) : -1;
        }

        /// <summary>
        /// Shifts -0.5..0.5 to 0..1, scales by 3 and truncates. The exact edge 0.5 would give 3, so
        /// it is moved back into the last cell. Example: (0.5, -0.2) gives x = 1.0 * 3 = 3, stepped
        /// back to 2, and z = 0.3 * 3 = 0.9 -&gt; 0, so cell (2,0). Without clamping, the result
        /// can lie outside 0..2.
        /// </summary>
        public static Vector2Int getZoneCoordsFor(Vector3 positionRelative, bool bClamp = true)
        {
            if (bClamp)
            {
                positionRelative.x = Mathf.Clamp(positionRelative.x, -0.5f, 0.5f);
                positionRelative.z = Mathf.Clamp(positionRelative.z, -0.5f, 0.5f);
            }

            positionRelative.x += 0.5f;
            positionRelative.z += 0.5f;
            
            Vector2Int v2Coordinates = new Vector2Int((int)(positionRelative.x * ZONES_MAX.x), (int)(positionRelative.z * ZONES_MAX.y));

            if (v2Coordinates.x == ZONES_MAX.x) { v2Coordinates.x--; }
            if (v2Coordinates.y == ZONES_MAX.y) { v2Coordinates.y--; }

            return v2Coordinates;
        }

        /// <summary>
        /// Reverses the index formula: 5 gives (5 % 3, 5 / 3) = (2,1).
        /// </summary>
        private static Vector2Int getZoneCoordsFor(int _iZoneIndex, bool bClamp = true)
        {
            _iZoneIndex = bClamp ? Mathf.Clamp(_iZoneIndex, 0, ZONES_INDEX_MAX - 1) : _iZoneIndex;
            return new Vector2Int(_iZoneIndex % ZONES_MAX.x, _iZoneIndex / ZONES_MAX.x);
        }

        // get the zone index mirrored along the x axis
        public static int getInverseZoneIndex(int index)
        {
            // Flips the column and keeps the row. Example: 5 at (2,1) becomes (0,1), index 3; the
            // middle column maps to itself.
            Vector2Int c = getZoneCoordsFor(index);
            c.x = ZONES_MAX.x - 1 - c.x;
            index = getZoneIndexFor(c);
            return index;
        }

        // for a given zone index get the zone index for a given offset (-1,-1 as well as 1,1 are allowed)
        // returns -1 if offset is 0,0 or a new zone is not on the court or invalid zoneIndex is given
        public int getNextZoneIndex(int iZoneIndex, Vector2Int offset)
        {
            // The sum is not clamped, so stepping off the grid gives -1, and an offset of (0,0)
            // gives iZoneIndex itself. Example: 4 with (1,-1) gives (2,0), index 2; 2 with (1,0)
            // gives -1.
            if (iZoneIndex >= 0 && iZoneIndex < m_aoZones.Length)
            {
                Vector2Int c = getZoneCoordsFor(iZoneIndex) + offset;
                return getZoneIndexFor(c, false);
            }
            return -1;
        }

        // - iMirrorFlags : belongs to the weird code where we mirror positions on the x axis using -1 (they are all relative to the middle)
        public void interpolatePositions(Vector3 vBallPositionRelative, int iAttackMask, Vector3[] vNewPlayerPositions, Mirror iMirrorFlags)
        {
            // Keeps the ball between the centres of the outer zones, -1/3..1/3 on each axis, so a
            // neighbour exists on whichever side it leans to.
            vBallPositionRelative.x = Mathf.Clamp(vBallPositionRelative.x, -0.5f + (ZONE_SIZE.x * 0.5f), 0.5f - (ZONE_SIZE.x * 0.5f));
            vBallPositionRelative.z = Mathf.Clamp(vBallPositionRelative.z, -0.5f + (ZONE_SIZE.z * 0.5f), 0.5f - (ZONE_SIZE.z * 0.5f));

            Vector2Int v2Coordinates = getZoneCoordsFor(vBallPositionRelative);
            int iCurrentZoneIndex = getZoneIndexFor(v2Coordinates);

            // -1 or 1 where bond direction goes (not on edges!)
            Vector2 v2ZoneBond = UnityUtils.toVector2xz(vBallPositionRelative - m_aoZones[iCurrentZoneIndex].m_oBounds.center);
            // On each axis the bond points from the current zone's centre toward the ball, and a
            // zero offset counts as +1. In an edge column or row the sign is forced inward, so
            // every neighbour cell stays on the grid.
            v2ZoneBond.x = Mathf.Sign(v2ZoneBond.x);
            v2ZoneBond.y = Mathf.Sign(v2ZoneBond.y);
            v2ZoneBond.x = v2Coordinates.x > 0 ? v2ZoneBond.x : 1.0f;
            v2ZoneBond.y = v2Coordinates.y > 0 ? v2ZoneBond.y : 1.0f;
            v2ZoneBond.x = v2Coordinates.x < (ZONES_MAX.x - 1) ? v2ZoneBond.x : -1.0f;
            v2ZoneBond.y = v2Coordinates.y < (ZONES_MAX.y - 1) ? v2ZoneBond.y : -1.0f;

            // The four blended zones are the current zone, its horizontal neighbour, its vertical
            // neighbour and the diagonal zone between them.
            m_aoIData[0].m_iZoneIndex = getZoneIndexFor(v2Coordinates);
            m_aoIData[1].m_iZoneIndex = getZoneIndexFor(v2Coordinates + new Vector2Int((int)v2ZoneBond.x, 0), false);
            m_aoIData[2].m_iZoneIndex = getZoneIndexFor(v2Coordinates + new Vector2Int(0, (int)v2ZoneBond.y), false);
            m_aoIData[3].m_iZoneIndex = getZoneIndexFor(v2Coordinates + new Vector2Int((int)v2ZoneBond.x, (int)v2ZoneBond.y), false);

            for (int i = 0; i < m_aoIData.Length; i++)
            {
                if (m_aoIData[i].m_iZoneIndex != -1)
                {
                    Vector3 distance = vBallPositionRelative - m_aoZones[m_aoIData[i].m_iZoneIndex].m_oBounds.center;
                    distance.x = Mathf.Abs(distance.x) / ZONE_SIZE.x;
                    distance.z = Mathf.Abs(distance.z) / ZONE_SIZE.z;

                    // The weight falls linearly with the larger axis distance in zone units: 1 at
                    // a zone's centre, 0 one zone away. Example: ball at x = 0.1, z = 0 lies in
                    // zone 4 with bond (1,1). Zone 4 gets 1 - 0.3 = 0.7; zone 5, centred at x =
                    // 1/3, gets 1 - 0.7 = 0.3; zones 7 and 8 get 0.
                    m_aoIData[i].m_fWeight = 1.0f - Mathf.Max(distance.x, distance.z);
                }
            }

            // Each player's spot is the weighted average over the four zones; in the example above
            // it is 0.7 * zone 4 + 0.3 * zone 5. The ball lies inside the current zone, so that
            // zone's weight is at least 0.5 and the denominator is never zero. vNewPlayerPositions
            // must not be longer than the zones' spot arrays.
            for (int i = 0; i < vNewPlayerPositions.Length; ++i)
            {
                
                Vector3 accumulatedNumerator = Vector3.zero;
                Vector3 accumulatedDenominator = Vector3.zero;

                bool bAttack = (iAttackMask & (1 << i)) != 0;

                for (int j = 0; j < m_aoIData.Length; j++)
                {
                    if (m_aoIData[j].m_iZoneIndex != -1)
                    {

                        Vector3 vZonePosition = getPlayerRelativePosition(m_aoIData[j].m_iZoneIndex, i, bAttack);
                        accumulatedNumerator.x += m_aoIData[j].m_fWeight * vZonePosition.x;
                        accumulatedNumerator.z += m_aoIData[j].m_fWeight * vZonePosition.z;
                        accumulatedDenominator.x += m_aoIData[j].m_fWeight;
                        accumulatedDenominator.z += m_aoIData[j].m_fWeight;
                    }
                }

                vNewPlayerPositions[i].x = accumulatedNumerator.x / accumulatedDenominator.x;
                vNewPlayerPositions[i].y = 0.0f;
                vNewPlayerPositions[i].z = accumulatedNumerator.z / accumulatedDenominator.z;
            }
            // weird code
            if ((iMirrorFlags & Mirror.Z) != 0)
            {
                // Swaps the z values of each listed left/right player pair and leaves x alone.
                for (int i = 0; i < m_aoMirroredPlayers.Length; i++)
                {
                    // <left,right>
                    int iLeft = m_aoMirroredPlayers[i].First;
                    int iRight = m_aoMirroredPlayers[i].Second;
                    float fTmp = vNewPlayerPositions[iRight].z;
                    vNewPlayerPositions[iRight].z = vNewPlayerPositions[iLeft].z;
                    vNewPlayerPositions[iLeft].z = fTmp;
                }
            }
            // Positions are relative to the court middle, so negating x mirrors every player
            // across the centre line.
            if ((iMirrorFlags & Mirror.X) != 0)
            {
                for (int i = 0; i < vNewPlayerPositions.Length; i++)
                {
                    vNewPlayerPositions[i].x *= -1.0f;
                }
            }
        }

        /// <summary>
        /// Returns the stored value, snapped when blockAlignment is set, so a caller can show the
        /// snapped result. Player indices at or above m_playersInCourt return Vector3.zero and
        /// store nothing.
        /// </summary>
        public Vector3 setPosition(int zoneIndex, int playerIndex, Vector3 position, bool isAttack, bool blockAlignment)
        {
            if (playerIndex > m_playersInCourt - 1) {
                return Vector3.zero;
            }
                      
            Zone targetZone = m_aoZones[zoneIndex];

            if (blockAlignment) {
                position = this.alignPositionToBlocks(position, zoneIndex);
            }
            
            if (isAttack)
            {
                targetZone.m_aoAttack[playerIndex] = position;
            }
            else
            {
                targetZone.m_aoDefense[playerIndex] = position;
            }

            return position;
        }


        /// <summary>
        /// Every player except index 0 gets the shared attack or defense offset, so changing an
        /// offset moves all those players in every zone at once.
        /// </summary>
        public Vector3 getPlayerRelativePosition(int zoneIndex, int playerIndex, bool bAttack)
        {

            Vector3 position;
            if (bAttack)
            {
                position = m_aoZones[zoneIndex].m_aoAttack[playerIndex];
            }
            else
            {
                position = m_aoZones[zoneIndex].m_aoDefense[playerIndex];

            }

            // add new offset if this is not the controlled (first) player
            if (playerIndex > 0)
            {
                position += bAttack ? m_vAttackOffset : m_vDefenseOffset;
            }

            return position;
        }


        /// <summary>
        /// Rebuilds every zone from the centre zone: its spots are copied first, then shifted by
        /// the offset from the centre zone's centre to each zone's centre. The copy keeps the
        /// template fixed while zone 4 itself is overwritten in the loop. Example: zone 0, centred
        /// at (-1/3, 0, -1/3), gets each template spot moved by (-1/3, 0, -1/3). Every zone needs
        /// at least as many spots as zone 4.
        /// </summary>
        public void autoFormation()
        {
            Vector3 v3Difference = Vector3.zero;

            Zone oAutoZone = new Zone();

            Vector3 vAutoZoneCenter = Vector3.zero;
            {
                Zone oSourceZone = m_aoZones[getZoneIndexFor(AUTO_ZONE)];
                oAutoZone.m_oBounds = oSourceZone.m_oBounds;
                vAutoZoneCenter = oAutoZone.m_oBounds.center;
                oAutoZone.m_aoAttack = new Vector3[oSourceZone.m_aoAttack.Length];
                oAutoZone.m_aoDefense = new Vector3[oSourceZone.m_aoDefense.Length];
                Array.Copy(oSourceZone.m_aoAttack, oAutoZone.m_aoAttack, oAutoZone.m_aoAttack.Length);
                Array.Copy(oSourceZone.m_aoDefense, oAutoZone.m_aoDefense, oAutoZone.m_aoDefense.Length);
            }
            
            for (int iIndex = 0; iIndex < m_aoZones.Length; ++iIndex)
            {
                v3Difference = m_aoZones[iIndex].m_oBounds.center - vAutoZoneCenter;

                for (int jIndex = 0; jIndex < oAutoZone.m_aoAttack.Length; ++jIndex)
                {
                    Vector3 v3NewZonePositionAttack = oAutoZone.m_aoAttack[jIndex];
                    Vector3 v3NewZonePositionDefense = oAutoZone.m_aoDefense[jIndex];
                    // add distance from current zone to auto zone
                    Vector3 v3ZoneRelativePositionAttac = v3NewZonePositionAttack + v3Difference;
                    Vector3 v3ZoneRelativePositionDefense = v3NewZonePositionDefense + v3Difference;

                    m_aoZones[iIndex].m_aoAttack[jIndex] = v3ZoneRelativePositionAttac;
                    m_aoZones[iIndex].m_aoDefense[jIndex] = v3ZoneRelativePositionDefense;
                }
            }
        }

        // avoid overlapping positions by adding small random offset in 3x3 formation
        // - fAmountRelative : max relative ([0 .. 1]) offset, e.g. 0.1f will add a random vector with maximum distance 0.1f * court size
        public void randomize(float fAmountRelative)
        {
            // Scales the amount by the zone size 1/3, so 0.1 becomes about 0.033 court units. Each
            // player gets one random direction of length 1, added to both attack and defense so
            // their difference stays the same. If both random values are 0, Normalize yields zero
            // and that player does not move.
            if(ENABLE_RANDOMIZE)
            {
                fAmountRelative *= Mathf.Min(ZONE_SIZE.x, ZONE_SIZE.z);
                foreach (Zone oZone in m_aoZones)
                {
                    for (int i = 0; i < oZone.m_aoAttack.Length; ++i)
                    {
                        Vector3 v3ZoneOffset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f));
                        v3ZoneOffset.Normalize();
                        oZone.m_aoAttack[i] += v3ZoneOffset * fAmountRelative;
                        oZone.m_aoDefense[i] += v3ZoneOffset * fAmountRelative;
                    }
                }
            }            
        }



        // Position is expected in world space.
        public static Vector3 toNormalized(Vector3 position, Vector3 courtSize)
        {
            // Example: x = 10 on a court 20 wide gives 0.5; height is dropped.
            position.x /= courtSize.x;
            position.y = 0.0f;
            position.z /= courtSize.z;
            return position;
        }

        /// <summary>
        /// Reverses toNormalized, and also sets height to 0.
        /// </summary>
        public static Vector3 fromNormalized(Vector3 position, Vector3 courtSize)
        {
            position.x *= courtSize.x;
            position.y = 0.0f;
            position.z *= courtSize.z;
            return position;
        }

        /// <summary>
        /// Returns the partner of an index in &lt;left, right&gt; pairs; the first match wins, and
        /// null means no partner. With bTwoSides false, only a left index finds its right partner.
        /// Example with m_aoMirroredZones: 7 gives 1, but with bTwoSides false it gives null.
        /// </summary>
        public static int? getMirrored(int iIndexToMirror, Pair<int,int>[] aoMirrorData, bool bTwoSides = true)
        {
            int? iIndex = null;

            for (int i = 0; i < aoMirrorData.Length && !iIndex.HasValue; i++)
            {
                if (aoMirrorData[i].First == iIndexToMirror)
                {
                    iIndex = aoMirrorData[i].Second;
                }
                else if (bTwoSides && aoMirrorData[i].Second == iIndexToMirror)
                {
                    iIndex = aoMirrorData[i].First;
                }
            }

            return iIndex;
        }

        /// <summary>
        /// Reads the mask built in the parameterless constructor.
        /// </summary>
        public bool isMirroredPlayer(int iPlayerIndex)
        {
            return (m_iMirrorPlayerMask & (1 << iPlayerIndex)) != 0;
        }

        public void exchange(int iPlayerIndexA, int iPlayerIndexB)
        {
            // Only indices 1..4 can be swapped; player 0 or two equal indices leave the data
            // unchanged.
            if (iPlayerIndexA == iPlayerIndexB || iPlayerIndexA <= 0 || iPlayerIndexA >= 5 || iPlayerIndexB <= 0 || iPlayerIndexB >= 5)
            {
                return;
            }

            // The swap runs in every zone for both attack and defense, so the two players trade
            // spots everywhere.
            foreach (Zone zone in m_aoZones)
            {
                Vector3 vBuffer = zone.m_aoAttack[iPlayerIndexA];
                Vector3 vBuffer2 = zone.m_aoAttack[iPlayerIndexB];
                zone.m_aoAttack[iPlayerIndexA] = vBuffer2;
                zone.m_aoAttack[iPlayerIndexB] = vBuffer;

                vBuffer = zone.m_aoDefense[iPlayerIndexA];
                vBuffer2 = zone.m_aoDefense[iPlayerIndexB];
                zone.m_aoDefense[iPlayerIndexA] = vBuffer2;
                zone.m_aoDefense[iPlayerIndexB] = vBuffer;
            }
        }

        /// <summary>
        /// Call after changing m_playersInCourt so every zone's arrays match the new count.
        /// </summary>
        public void UpdateMaxFormationPositions()
        {
            foreach (Zone oZone in m_aoZones)
            {
                oZone.UpdateMaxFormationPositions(m_playersInCourt);
            }
        }

        #region DEBUG

        /// <summary>
        /// Draws every zone white, then the highlighted one yellow last so it sits on top; -1
        /// highlights none, and any other value must be 0..8.
        /// </summary>
        public void DebugDraw(Vector3 _v3CourtPosition, Vector3 _v3CourtSize, int _iHighlightedZoneIndex = -1)
        {
            Color oBaseColor = Color.white;
            for (int iZoneIndex = 0; iZoneIndex < m_aoZones.Length; iZoneIndex++)
            {
                if (iZoneIndex != _iHighlightedZoneIndex)
                {
                    m_aoZones[iZoneIndex].DebugDraw(_v3CourtPosition, _v3CourtSize, oBaseColor);
                }
            }
            if (_iHighlightedZoneIndex != -1)
            {
                Color oHighLightedColor = Color.yellow;
                m_aoZones[_iHighlightedZoneIndex].DebugDraw(_v3CourtPosition, _v3CourtSize, oHighLightedColor);
            }
        }

        #endregion
    }
}
