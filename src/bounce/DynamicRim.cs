/*
 * Grows and shrinks the two rims by animating blend-shape weight 0 on each rim's visible mesh and
 * its collider mesh. Each side keeps a countdown. When it runs out, a new target weight is picked
 * from m_afSizes and the gap to it is stored in m_afDelta. update then closes that gap a step at a
 * time at m_fAnimSpeed weight units per second, skipping any mesh slot that is null. deactivate
 * writes weight 0 back to both meshes.
 */
using UnityEngine;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    //CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class DynamicRim : PartyModifier
    {
        public override void activate()
        {
            base.activate();
            for(int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);
                this.m_aiCurrentSizeIndex[i] = 1;
                // Weight 0 is also m_afSizes[1], so the tracked weight matches the starting index.
                this.m_afCurrentSize[i] = 0;
                this.m_afDelta[i] = 0;
            }
        }

        public override void update()
        {
            base.update();

            for(int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                this.m_afCurrentTimesToChange[i] -= Time.deltaTime;
                if(this.m_afCurrentTimesToChange[i] <= 0)
                {
                    bool bRandom = (RandomUtils.value() < 0.5f);
                    // The same one-or-two step as the three-point size: from index 1, +1 gives 2
                    // (weight 100) and +2 wraps to 0 (weight -100).
                    int iNewIndex = (this.m_aiCurrentSizeIndex[i] + (bRandom ? 1 : 2)) % this.m_afSizes.Length;
                    Debug.Log(string.Format("3Pointer {0}: {1} -> {2}", i, this.m_aiCurrentSizeIndex[i], iNewIndex));
                    this.m_aiCurrentSizeIndex[i] = iNewIndex;
                    // The delta is measured from the current animated weight, not the old target,
                    // so a change in the middle of an animation heads straight for the new weight.
                    this.m_afDelta[i] = this.m_afSizes[this.m_aiCurrentSizeIndex[i]] - this.m_afCurrentSize[i];
                    this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);
                }

                if(Mathf.Abs(this.m_afDelta[i]) > 0)
                {
                    float fSpeed = Mathf.Sign(this.m_afDelta[i]) * this.m_fAnimSpeed * Time.deltaTime;
					// Clamping makes the last step land exactly on the target. For example, going
					// from 0 toward 100 at 150 per second with 0.5 s frames, the first step is 75.
					// The second would also be 75 but is cut to 25, which leaves a delta of
					// exactly 0, so this block stops running.
					if(Mathf.Abs(fSpeed) > Mathf.Abs(this.m_afDelta[i]))
                    {
                        fSpeed = this.m_afDelta[i];
                    }

                    this.m_afDelta[i] -= fSpeed;
                    this.m_afCurrentSize[i] += fSpeed;

                    if(SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRim[i] != null)
                        SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRim[i].SetBlendShapeWeight(0, this.m_afCurrentSize[i]);

                    if(SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRimCollider[i] != null)
                        SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRimCollider[i].SetBlendShapeWeight(0, this.m_afCurrentSize[i]);
                }
            }
        }

        public override void deactivate()
        {
            base.deactivate();
            for(int i = 0; i < this.m_afCurrentSize.Length; i++)
            {
                // Rims go back to blend weight 0, the size activate() starts from.
                if(SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRim[i] != null)
                    SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRim[i].SetBlendShapeWeight(0, 0);
                if(SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRimCollider[i] != null)
                    SceneSingleton<CourtManager>.Instance.m_aoBlendshapeRimCollider[i].SetBlendShapeWeight(0, 0);
            }
        }

        [SerializeField] private Vector2 m_afTimeToChange = new Vector2(3, 7);
        
        [SerializeField] private float[] m_afSizes = new float[]{-100, 0, 100};

        private float[] m_afCurrentTimesToChange = new float[2];
        private int[] m_aiCurrentSizeIndex = new int[2]{1,1};
        
        private float[] m_afCurrentSize = new float[2];
        private float[] m_afDelta = new float[2];
        
        //velocidad de animacion
        private float m_fAnimSpeed = 150;
    }
}
