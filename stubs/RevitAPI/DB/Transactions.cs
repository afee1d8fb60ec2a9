// Stand-in for the Revit 2026 host API (RevitAPI.dll): transactions. Rolling back undoes nothing here.
namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private bool disposed;
        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { this.document = document; }
        public bool IsValidObject => !disposed;
        public TransactionStatus GetStatus() => status;
        public TransactionStatus Start() => Start("");
        public TransactionStatus Start(string name)
        {
            // A second Start, or one while another transaction is open, only raises the count
            // here, whereas Revit throws.
            document.OpenTransactions++;
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit() => End(TransactionStatus.Committed);
        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);
        private TransactionStatus End(TransactionStatus result)
        {
            if (status != TransactionStatus.Started) return status;
            document.OpenTransactions--;
            return status = result;
        }
        public void Dispose()
        {
            if (disposed) return;
            RollBack();
            disposed = true;
        }
    }

    public class SubTransaction : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private bool disposed;
        public SubTransaction(Document document) { }
        /// <summary>
        /// Starts without any open transaction, whereas Revit requires a transaction to be running
        /// first.
        /// </summary>
        public TransactionStatus Start() => status = TransactionStatus.Started;
        public TransactionStatus Commit() => status == TransactionStatus.Started ? status = TransactionStatus.Committed : status;
        public TransactionStatus RollBack() => status == TransactionStatus.Started ? status = TransactionStatus.RolledBack : status;
        public void Dispose()
        {
            if (disposed) return;
            RollBack();
            disposed = true;
        }
    }

    public class TransactionGroup : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private bool disposed;
        public TransactionGroup(Document document, string name) { }
        public TransactionStatus Start() => status = TransactionStatus.Started;
        public TransactionStatus Commit() => status == TransactionStatus.Started ? status = TransactionStatus.Committed : status;
        /// <summary>
        /// Same as Commit here: no transactions are merged into one undo step.
        /// </summary>
        public TransactionStatus Assimilate() => Commit();
        public TransactionStatus RollBack() => status == TransactionStatus.Started ? status = TransactionStatus.RolledBack : status;
        public void Dispose()
        {
            if (disposed) return;
            RollBack();
            disposed = true;
        }
    }
}
