/*
 * Declares an attribute that carries one method name, set when it is constructed.
 */
using System;
using UnityEngine;

namespace QFSW.QC
{
    public class ArgumentOptions : Attribute
    {
        public string MethodName;
        public ArgumentOptions(string methodName)
        {
            MethodName = methodName;
        }
    }
}
