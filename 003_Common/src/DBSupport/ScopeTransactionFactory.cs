using System;
using System.Runtime.CompilerServices;
using System.Transactions;
using NHibernate;
using NHibernate.Engine;
using NHibernate.Engine.Transaction;
using NHibernate.Transaction;

namespace Common.DBSupport
{
    /// <summary>
    /// Joins a session to the ambient TransactionScope: on the session's first use inside the scope
    /// an NHibernate transaction begins on its connection; the scope's commit flushes and commits it,
    /// its rollback rolls it back. The connection itself is kept out of the scope, so the scope has a
    /// single (single-phase) participant.
    /// Used instead of NHibernate's AdoNetWithSystemTransactionFactory, which fails under Mono
    /// (disposing its clone of the still active transaction rolls it back there, and Mono's two-phase
    /// commit gives each participant no more than the scope's timeout, none for TransactionOptions' zero).
    /// </summary>
    public class ScopeTransactionFactory : AdoNetTransactionFactory
    {
        private static readonly ConditionalWeakTable<ISessionImplementor, SessionEnlistment> enlistments = new ConditionalWeakTable<ISessionImplementor, SessionEnlistment>();

        public override void EnlistInSystemTransactionIfNeeded(ISessionImplementor session)
        {
            var transaction = System.Transactions.Transaction.Current;
            if (transaction == null || session.IsClosed) return;

            SessionEnlistment enlistment;
            if (enlistments.TryGetValue(session, out enlistment))
            {
                if (enlistment.Active && enlistment.Transaction == transaction) return;
                enlistments.Remove(session);
            }

            ITransaction sessionTransaction;
            // opened outside the scope, the connection does not enlist itself
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                var isolationLevel = (System.Data.IsolationLevel)Enum.Parse(typeof(System.Data.IsolationLevel), transaction.IsolationLevel.ToString());
                sessionTransaction = session.ConnectionManager.BeginTransaction(isolationLevel);
            }

            enlistment = new SessionEnlistment(session, transaction, sessionTransaction);
            enlistments.Add(session, enlistment);
            transaction.EnlistVolatile(enlistment, EnlistmentOptions.None);
        }

        public override void ExecuteWorkInIsolation(ISessionImplementor session, IIsolatedWork work, bool transacted)
        {
            // e.g. the hilo generator: its own connection and transaction, outside the scope
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                base.ExecuteWorkInIsolation(session, work, transacted);
            }
        }

        private class SessionEnlistment : ISinglePhaseNotification
        {
            private readonly ISessionImplementor session;
            private readonly ITransaction sessionTransaction;

            public SessionEnlistment(ISessionImplementor session, System.Transactions.Transaction transaction, ITransaction sessionTransaction)
            {
                this.session = session;
                Transaction = transaction;
                this.sessionTransaction = sessionTransaction;
                Active = true;
            }

            public System.Transactions.Transaction Transaction { get; private set; }

            public bool Active { get; private set; }

            public void SinglePhaseCommit(SinglePhaseEnlistment singlePhaseEnlistment)
            {
                Active = false;
                try
                {
                    sessionTransaction.Commit();
                    singlePhaseEnlistment.Committed();
                }
                catch (Exception e)
                {
                    RollbackSession();
                    singlePhaseEnlistment.Aborted(e);
                }
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                try
                {
                    session.FlushBeforeTransactionCompletion();
                    preparingEnlistment.Prepared();
                }
                catch (Exception e)
                {
                    RollbackSession();
                    preparingEnlistment.ForceRollback(e);
                }
            }

            public void Commit(Enlistment enlistment)
            {
                Active = false;
                sessionTransaction.Commit();
                enlistment.Done();
            }

            public void Rollback(Enlistment enlistment)
            {
                RollbackSession();
                enlistment.Done();
            }

            public void InDoubt(Enlistment enlistment) { Active = false; enlistment.Done(); }

            private void RollbackSession()
            {
                Active = false;
                if (sessionTransaction.IsActive)
                    sessionTransaction.Rollback();
            }
        }
    }
}
