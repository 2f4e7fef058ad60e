/*
 * Expression value kinds. The name clashes with System.ValueType when both namespaces are
 * imported.
 */
using System;

namespace WeltaRa.ExpressionResolver.Domain
{
    public enum ValueType
    {
        Integer,
        String,
        DateTime,
        Float,
        Boolean,
        Long
    }
}
