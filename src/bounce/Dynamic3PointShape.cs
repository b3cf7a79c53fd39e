using System;
using System.Linq;

namespace bounce
{
    //--------------------------------------------------------------------------------------------------------------------//
    // IMPORT																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    using System.Collections.Generic;
    using UnityEngine;

    //--------------------------------------------------------------------------------------------------------------------//
    // CLASSES																											  //
    //--------------------------------------------------------------------------------------------------------------------//

    public class Dynamic3PointShape : PartyModifier
    {
        public override void activate()
        {
            base.activate();
            
            //Obtinene lso shapes
            this.m_animators = SceneSingleton<CourtManager>.Instance.m_oa3PointLineAnimators;

            //Informamos de los nuevos tiempso a cambiar
            for (int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                // Index 0 and 1 are the two halves of the court, each with its own independent
                // timer.
                this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);
                // Starts at the first configured animation; the first change moves to index 1.
                this.m_aiCurrentSizeIndex[i] = 0;
            }
            
            //Se obtienen los lineSetters
            this.m_oLeftLineSetter = SceneSingleton<CourtManager>.Instance.m_oLeftLineSetter;
            this.m_oRightLineSetter = SceneSingleton<CourtManager>.Instance.m_oRightLineSetter;
            
            // Both line setters are enabled only while this modifier is active; deactivate turns
            // them off again.
            this.m_oRightLineSetter.gameObject.SetActive(true);
            this.m_oLeftLineSetter.gameObject.SetActive(true);
            
            //Se tocan las animaciones
            Utils.play(this.m_animators[0], "3pointLine_base");
            // Both sides start on the base shape regardless of where a previous activation left
            // them.
            Utils.play(this.m_animators[1], "3pointLine_base");
        }

        public override void update()
        {
            base.update();

            //Se comprueba el tiempo de cada bool (lado izquierdo y derecho de la pista)
            for(int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                //Se resta el tiempo delta a los varios segundos necesarios para la transicion
                this.m_afCurrentTimesToChange[i] -= Time.deltaTime;

                //Si el tiempo es 0 o menor, se activa la animacion 
                if(this.m_afCurrentTimesToChange[i] <= 0)
                {
                    //Obtenemos el index de la animacon, comprobando que no sea mayor que el tamaño de las animaciones
                    this.m_aiCurrentSizeIndex[i]++;
                    // Wraps back to the first entry, so shapes cycle in list order rather than at
                    // random.
                    if(this.m_aiCurrentSizeIndex[i] == this.m_oAnimationStrings.Count)
                    {
                        this.m_aiCurrentSizeIndex[i] = 0;
                    }

                    // Matching is by animation name, so m_sSphereAnimationName must equal one
                    // entry of m_oAnimationStrings exactly or the sphere never appears.
                    if(this.m_oAnimationStrings[this.m_aiCurrentSizeIndex[i]] == this.m_sSphereAnimationName)
                    {
                        //si la animacion es la de 3 puntos, los lados sean pequeños, normales o grandes pueden estar en forma de esfera (estos tendran una duracion de 10 segundos)
                        SceneSingleton<CourtManager>.Instance.InsertShape(this.m_aoSphereShapes[i], 0, i != 0);
                        // The sphere shape lasts a fixed 10 seconds instead of a random time from
                        // m_afTimeToChange.
                        this.m_afCurrentTimesToChange[i] = 10;
                        this.m_oSpehereTransform[i].gameObject.SetActive(true);

                        DebugManager.log("Activando esfera", eLogFlags.TALREFEN);
                    }
                    else
                    {
                        //Si corresponde con cualquier otra animacion, se actualiza el timepor si el lado se vuelve a coger mas adelante
                        this.m_afCurrentTimesToChange[i] = RandomUtils.range(this.m_afTimeToChange);
                        // Removed on every non-sphere change, even when no sphere shape was
                        // inserted.
                        SceneSingleton<CourtManager>.Instance.RemoveShape(this.m_aoSphereShapes[i], i != 0);
                        this.m_oSpehereTransform[i].gameObject.SetActive(false);
                        
                        DebugManager.log("Desactivando esfera", eLogFlags.TALREFEN);
                    }
                    
                    //Se cambia la animacion del 3 punto por una aleatoria de las configuradas
                    Utils.play(this.m_animators[i], this.m_oAnimationStrings[this.m_aiCurrentSizeIndex[i]]);
                }
            }
        }

        public override void deactivate()
        {
            //Se vuelve a la posicion inicial
            Utils.play(this.m_animators[0], "3pointLine_base");
            // Returns both lines to the base shape before the setters are hidden, so the next
            // activation starts from it.
            Utils.play(this.m_animators[1], "3pointLine_base");
            
            //Se quitan las esferas de ambos lados
            for (int i = 0; i < this.m_afCurrentTimesToChange.Length; i++)
            {
                SceneSingleton<CourtManager>.Instance.RemoveShape(this.m_aoSphereShapes[i], i != 0);
                this.m_oSpehereTransform[i].gameObject.SetActive(false);
            }
            
            //Se resetean los line Setters
            this.m_oLeftLineSetter.gameObject.SetActive(false);
            this.m_oRightLineSetter.gameObject.SetActive(false);
            
            base.deactivate();
        }

        //Tiempo random de cambio de las formas
        [SerializeField] private Vector2 m_afTimeToChange = new (6, 10);
        
        /// <summary>
        /// Must not be empty: the wrap check and indexing assume at least one animation.
        /// </summary>
        [SerializeField]private List<String> m_oAnimationStrings = new List<string>();
        //Animaciones, separadas entre lado izquiedo y derecho del campo
        private Animator[] m_animators = new Animator[2];
        

        /// <summary>
        /// One shape per side, indexed the same way as the animators and timers.
        /// </summary>
        [SerializeField] private CourtManager.ThreePointShape[] m_aoSphereShapes = new CourtManager.ThreePointShape[2];
        //Recibe una forma de esfera y la inserta o elomina
        
        [SerializeField] private GameObject[] m_oSpehereTransform;
        
        public string m_sSphereAnimationName = "";
        //string de la animacion de la esfera
        
        //Se guardan los tiempos de cada animacion los lados derecho e izquierdo
        private float[] m_afCurrentTimesToChange = new float[2];
        private int[] m_aiCurrentSizeIndex = new int[2];
        
        private List<LineSetter> m_oLineSetters = new List<LineSetter>();

        private GameObject m_oLeftLineSetter, m_oRightLineSetter;
        
        private LineSetter m_oSphereLeftLineSetter, m_oSphereRightLineSetter;
    }
}
