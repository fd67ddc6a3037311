/*
 * Declares two empty marker attributes for inspector fields; JActivity tags isCurrentActive with
 * ReadOnly.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
    
}

public class ShowOnlyAttribute : PropertyAttribute
{
    
}
