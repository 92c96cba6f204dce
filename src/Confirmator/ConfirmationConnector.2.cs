using UnityEngine;

namespace Confirmator
{
}
