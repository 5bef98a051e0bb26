/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

class GuideImmunityControl:MonoBehaviour
{

}
