/*
 * Runs named work inside one Revit transaction on the active document and reports start, commit
 * and rollback through optional callbacks and the class logger. RunSingleTransaction sets
 * IsTransactionRunning while it works and catches every exception from the work, so a failure
 * reaches callers only through the rollback callback and the log. The queue, document list and
 * ribbon panel are held for callers to fill and read.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NLog;
using System;
using System.Collections.Generic;

namespace Common_Revit.Transactions
{
    public delegate void RevitDocumentChangedHandler(DocumentChangedEventArgs e);
    [Obsolete]
    public delegate void RevitSelectedElementsChangedHandler(List<ElementId> SelectedElements);
    
    public class RevitTransactionManager
    {
        private readonly Logger _logger;
        
        public RibbonPanel RibbonPanel { get; set; }
        public List<Model.FPDocument> Documents { get; set; } 

        public bool IsTransactionRunning { get; private set; }

        public Queue<RevitTransaction> TransactionQueue { get; }

        public Action<string> TransactionStarted { get; set; }
        public Action<string> TransactionCommited { get; set; }
        public Action<string> TransactionRolledBack { get; set; }
        public Action<DocumentChangedEventArgs> RevitDocumentChanged { get; set; }
        public Action<List<ElementId>> RevitSelectedElementsChanged { get; set; }

        public RevitTransactionManager()
        {
            _logger = LogManager.GetCurrentClassLogger();
            TransactionQueue = new Queue<RevitTransaction>();
        }

        public void AddToTransactionQueue(RevitTransaction transaction)
        {
            TransactionQueue?.Enqueue(transaction);
        }

        public void RunSingleTransaction(UIApplication uiApplication, RevitTransaction trans)
        {
            IsTransactionRunning = true;

            // The transaction is bound to whichever document is active at call time, so the
            // delegate's edits to that document fall inside it.
            Transaction transaction = new Transaction(uiApplication.ActiveUIDocument.Document, trans.Name);

            try 
            {
                transaction.Start();
                // Started fires only after Start succeeds, but the rollback callback below fires
                // for any exception, including one thrown by Start itself.
                TransactionStarted?.Invoke(trans.Name);
                trans.Del.Invoke(uiApplication);
                transaction.Commit();
                TransactionCommited?.Invoke(trans.Name);
                _logger.Info("Transaction commited - " + trans.Name);
            }
            catch (Exception exception)
            {
                // Rolls back only a transaction that is still open; if Start failed, nothing is
                // open to roll back.
                if(transaction.HasStarted() && !transaction.HasEnded())
                transaction.RollBack();
                TransactionRolledBack?.Invoke(trans.Name);
                _logger.Error("Transaction rolled back.");
                _logger.Error(exception);
            }
            finally
            {
                // After a commit or a rollback the transaction has ended, and after a failed Start
                // it never began, so in both cases it is disposed here.
                if (transaction.HasEnded() || !transaction.HasStarted())
                {
                    transaction.Dispose();
                }
            }
            IsTransactionRunning = false;
        }

    }
}
