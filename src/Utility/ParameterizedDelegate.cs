using System;

namespace Common.Utility
{
    /// <summary>
    /// Void delegates of one to six parameters. SafeEventDispatcher finds them by their generic
    /// name, so every arity stays in this namespace.
    /// </summary>
    public delegate void ParameterizedDelegate<P1>(P1 pParm1);

    public delegate void ParameterizedDelegate<P1, P2>(P1 pParm1, P2 pParm2);

    public delegate void ParameterizedDelegate<P1, P2, P3>(P1 pParm1, P2 pParm2, P3 pParm3);

    public delegate void ParameterizedDelegate<P1, P2, P3, P4>(P1 pParm1, P2 pParm2, P3 pParm3, P4 pParm4);

    public delegate void ParameterizedDelegate<P1, P2, P3, P4, P5>(P1 pParm1, P2 pParm2, P3 pParm3, P4 pParm4, P5 pParm5);

    public delegate void ParameterizedDelegate<P1, P2, P3, P4, P5, P6>(P1 pParm1, P2 pParm2, P3 pParm3, P4 pParm4, P5 pParm5, P6 pParm6);
}
