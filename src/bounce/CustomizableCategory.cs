/*
 * Marks a GameObject with its customisation category.
 */
using UnityEngine;

namespace bounce
{
	public class CustomizableCategory : MonoBehaviour
	{
		public CustomizableCategoriesEnum category;
	}
}
