/*
 * Caches Unity layer indices and layer bit masks in static fields, so other code can read them
 * without looking up layer names again. initializeBasic must run before any field is read; until
 * then every field is 0, which is also the index of the Default layer. The ms_iLayer fields hold
 * single layer indices from NameToLayer. The ms_iMask fields hold bit sets from GetMask, meant for
 * physics query masks.
 */
using UnityEngine;

namespace bounce
{
	public class LayerManager : MonoBehaviour
	{
		/////////////////////////////GENERIC LAYERS//////////////////////////
		public static int ms_iLayerDefault;
		public static int ms_iLayerUI;
		public static int ms_iLayerGround;
		public static int ms_iLayerBoard;
		public static int ms_iLayerHoop;
		//zone layers
		public static int ms_iLayerTeam1;
		public static int ms_iLayerTeam2;
		public static int ms_iLayerAllTeams;
		public static int ms_iLayerIgnoreGameplayCamera;
		public static int ms_iLayerPlayers;
		public static int ms_iLayerBall;

		/////////////////////////////GENERIC MASKs//////////////////////////
		public static int ms_iMaskDefault;
		public static int ms_iMaskSceneCollisions;
		public static int ms_iMaskSceneCollisionsPass;

		public static int ms_iMaskTeam1Collisions;
		public static int ms_iMaskTeam2Collisions;
		public static int ms_iMaskIgnoreGameplayCamera;

		/////////////////////////////////////////////////////////////////////
		public static void initializeBasic ()
		{
			//GENERIC LAYERS///////////////////////////////
			ms_iLayerDefault = LayerMask.NameToLayer ("Default");
			ms_iLayerUI = LayerMask.NameToLayer ("UI");
			// NameToLayer returns -1 for a name that is not defined in the project's layer
			// settings.
			ms_iLayerGround = LayerMask.NameToLayer ("ground");
			ms_iLayerBoard = LayerMask.NameToLayer ("board");
			ms_iLayerHoop = LayerMask.NameToLayer ("hoop");

			ms_iLayerTeam1 = LayerMask.NameToLayer ("team1Zones");
			ms_iLayerTeam2 = LayerMask.NameToLayer ("team2Zones");
			ms_iLayerAllTeams = LayerMask.NameToLayer ("allTeamsZones");

			ms_iLayerIgnoreGameplayCamera = LayerMask.NameToLayer ("ignoreGameplayCamera");

			ms_iLayerPlayers = LayerMask.NameToLayer ("players");
			ms_iLayerBall = LayerMask.NameToLayer ("ball");

			/////////////////////////////////////////////////////////
			// MASKS
			/////////////////////////////////////////////////////////

			//General
			ms_iMaskDefault = LayerMask.GetMask ("Default");

			// GetMask ORs one bit per named layer, and names that don't exist add no bit. For
			// example, layers 8 and 9 give (1<<8)|(1<<9) = 768.
			ms_iMaskSceneCollisions = LayerMask.GetMask ("basketNet", "ground", "board", "hoop", "scene");
			// This is the scene collision set plus players.
			ms_iMaskSceneCollisionsPass = LayerMask.GetMask ("basketNet", "ground", "board", "hoop", "scene", "players");

			// Both team masks include allTeamsZones, so zones on that layer are hit by queries for
			// either team.
			ms_iMaskTeam1Collisions = LayerMask.GetMask ("team1Zones", "allTeamsZones");
			ms_iMaskTeam2Collisions = LayerMask.GetMask ("team2Zones", "allTeamsZones");
			ms_iMaskIgnoreGameplayCamera = LayerMask.GetMask ("ignoreGameplayCamera");
		}


	}
}
