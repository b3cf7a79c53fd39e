using UnityEngine;

namespace bounce
{
	public class Action_EnableRule : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			
		}
	}
}
