/*
 * Declares an empty Unity component with no fields, state or behaviour.
 */
using UnityEngine;

public class DialogDataBase : MonoBehaviour
{

}
