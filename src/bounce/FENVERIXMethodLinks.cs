using UnityEngine;

namespace bounce
{
}
