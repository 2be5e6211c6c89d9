/// <summary>
/// Three delegate shapes whose last parameter is passed by ref, so the callee can change the
/// caller's variable; two of them return a TResult.
/// </summary>
internal delegate void InitTrueSetHandler<T1, T2, T3, T4, T5, T6>(T1 arg1,T2 arg2,T3 arg3,T4 arg4,T5 arg5,ref T6 arg6);
internal delegate TResult InitTrueSetHandler<T1, T2, T3, T4, T5, T6, TResult>(T1 arg1,T2 arg2,T3 arg3,T4 arg4,T5 arg5,ref T6 arg6);
internal delegate TResult InitTrueSetHandler<T1, T2, T3, T4, T5, T6, T7, TResult>(T1 arg1,T2 arg2,T3 arg3,T4 arg4,T5 arg5,T6 arg6,ref T7 arg7);
