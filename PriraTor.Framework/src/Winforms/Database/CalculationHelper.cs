/*
 * The waitable objects 025's DatabaseService gates calculations and position assignment with: CalculationHelper
 * counts the running calculations and is signaled while none runs; CalculationActuator counts one calculation
 * until disposed; PositionAssignmentActuator holds the position block unsignaled until disposed.
 */
using System;
using System.Threading;

namespace PriraTor.Winforms.Database
{
    internal sealed class CalculationHelper
    {
        private readonly object _SyncRoot = new object();
        private readonly ManualResetEvent _Idle = new ManualResetEvent(true);
        private int _Count;

        public void Enter()
        {
            lock (_SyncRoot)
            {
                if (_Count++ == 0)
                    _Idle.Reset();
            }
        }

        public void Leave()
        {
            lock (_SyncRoot)
            {
                if (--_Count == 0)
                    _Idle.Set();
            }
        }

        public bool WaitOne(int timeout)
        {
            return _Idle.WaitOne(timeout);
        }
    }

    internal sealed class CalculationActuator : IDisposable
    {
        private readonly CalculationHelper _Helper;

        public CalculationActuator(CalculationHelper helper)
        {
            _Helper = helper;
            helper.Enter();
        }

        public void Dispose()
        {
            _Helper.Leave();
        }
    }

    internal sealed class PositionAssignmentActuator : IDisposable
    {
        private readonly ManualResetEvent _PositionBlock;

        public PositionAssignmentActuator(ManualResetEvent positionBlock)
        {
            _PositionBlock = positionBlock;
            positionBlock.Reset();
        }

        public void Dispose()
        {
            _PositionBlock.Set();
        }
    }
}
