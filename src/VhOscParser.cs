using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using UnityEngine;

namespace VH
{
}
