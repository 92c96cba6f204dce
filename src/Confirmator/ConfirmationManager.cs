using UnityEngine;
using TMPro;
using UnityEngine.Events;

namespace Confirmator
{
}
