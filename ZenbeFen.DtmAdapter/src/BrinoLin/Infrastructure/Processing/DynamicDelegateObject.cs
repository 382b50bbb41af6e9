using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Processing
{
    /// <summary>
    /// This class provides delegate invocation using reflection.
    /// </summary>
    internal class DynamicDelegateObject
    {
        /// <summary>
        /// Constructor of the <see cref="DynamicDelegateObject"/> class.
        /// </summary>
        /// <param name="targetObject">Instance of the object, which method will be executed delegate created for.</param>
        /// <param name="methodName">Name of the method, it's used for delegate creation.</param>
        /// <param name="delegateType">Type of the delegate.</param>
        /// <remarks>Use this constructor when instance of the <see cref="DynamicDelegateObject"/> class is instantiated.</remarks>
        protected DynamicDelegateObject(object targetObject, string methodName, Type delegateType)
        {
            _TargetObject = targetObject;
            _MethodName = methodName;
            _DelegateType = delegateType;
            _Delegate = null;
        }

        /// <summary>
        /// Delegate returned by delegate creator.
        /// </summary>
        private Delegate _Delegate;

        /// <summary>
        /// Object instance to use while execute delegate.
        /// </summary>
        private readonly object _TargetObject;

        /// <summary>
        /// Name of the method to get delegate for with <see cref="_DelegateType"/>.
        /// </summary>
        private readonly string _MethodName;

        /// <summary>
        /// Delegate type of the instantiated delegate.
        /// </summary>
        private readonly Type _DelegateType;


        /// <summary>
        /// Executes delegate specified by <see cref="_DelegateType"/> from the <see cref="_TargetObject"/> method specified by <see cref="_MethodName" />
        /// with parameters passed by parameter.
        /// </summary>
        /// <param name="args">Parameters to call method with.</param>
        /// <returns>Result of delegate execution.</returns>
        protected object Execute(params object[] args)
        {
            object ret = null;

            // The delegate is built on first use and cached; this has no lock, so threads racing
            // here may each build one.
            if (_Delegate == null)
            {
                // CreateDelegate binds by method name on the target's type and throws if no method
                // matches the delegate type.
                _Delegate = Delegate.CreateDelegate(_DelegateType, _TargetObject, _MethodName);
            }

            if (_Delegate != null)
            {
                // DynamicInvoke wraps any exception from the target in TargetInvocationException.
                ret = _Delegate.DynamicInvoke(args);
            }

            return ret;
        }
    }
}
