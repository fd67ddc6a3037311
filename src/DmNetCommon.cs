/*
 * Empty MonoBehaviour component, with Thrift transport and protocol namespaces imported.
 */
using UnityEngine;
using Thrift.Transport;
using Thrift.Protocol;

public class DmNetCommon : MonoBehaviour
{
}
