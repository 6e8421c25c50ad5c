// Stand-in for the RSG promise library (C-Sharp-Promise), which no package registry serves here:
// the members the game calls. A promise resolves or rejects once; Then and Catch chain new
// promises, a rejection passes down the chain to the next Catch, and callbacks on a settled promise
// run at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
        IPromise<PromisedT> Catch(Action<Exception> onRejected);
    }

    public class PromiseStateException : Exception { public PromiseStateException(string message) : base(message) { } }

    enum PromiseState { Pending, Resolved, Rejected }

    public class Promise<PromisedT> : IPromise<PromisedT>
    {
        PromiseState state;
        PromisedT value;
        Exception error;
        List<Action<PromisedT>> resolvedHandlers = new List<Action<PromisedT>>();
        List<Action<Exception>> rejectedHandlers = new List<Action<Exception>>();

        public void Resolve(PromisedT v)
        {
            if (state != PromiseState.Pending) throw new PromiseStateException("Attempt to resolve a promise that is already " + state);
            state = PromiseState.Resolved; value = v;
            foreach (var h in resolvedHandlers) h(v);
            resolvedHandlers.Clear(); rejectedHandlers.Clear();
        }

        public void Reject(Exception ex)
        {
            if (state != PromiseState.Pending) throw new PromiseStateException("Attempt to reject a promise that is already " + state);
            state = PromiseState.Rejected; error = ex;
            foreach (var h in rejectedHandlers) h(ex);
            resolvedHandlers.Clear(); rejectedHandlers.Clear();
        }

        internal void Watch(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            if (state == PromiseState.Resolved) onResolved(value);
            else if (state == PromiseState.Rejected) onRejected(error);
            else { resolvedHandlers.Add(onResolved); rejectedHandlers.Add(onRejected); }
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var p = new Promise();
            Watch(v => { try { onResolved(v); } catch (Exception e) { p.Reject(e); return; } p.Resolve(); }, p.Reject);
            return p;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
        {
            var p = new Promise<ConvertedT>();
            Watch(v => { ConvertedT r; try { r = transform(v); } catch (Exception e) { p.Reject(e); return; } p.Resolve(r); }, p.Reject);
            return p;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
        {
            var p = new Promise<ConvertedT>();
            Watch(v =>
            {
                IPromise<ConvertedT> next;
                // Unlike RSG, which chains whatever IPromise<ConvertedT> the callback returns,
                // this stub casts it to its own Promise<ConvertedT>, so any other implementation
                // throws InvalidCastException out of the Resolve call that ran this callback.
                try { next = onResolved(v); } catch (Exception e) { p.Reject(e); return; }
                ((Promise<ConvertedT>)next).Watch(p.Resolve, p.Reject);
            }, p.Reject);
            return p;
        }

        public IPromise<PromisedT> Catch(Action<Exception> onRejected)
        {
            var p = new Promise<PromisedT>();
            Watch(p.Resolve, e => { try { onRejected(e); } catch (Exception e2) { p.Reject(e2); return; } p.Resolve(default(PromisedT)); });
            return p;
        }

        public static IPromise<PromisedT> Resolved(PromisedT v) { var p = new Promise<PromisedT>(); p.Resolve(v); return p; }
        public static IPromise<PromisedT> Rejected(Exception ex) { var p = new Promise<PromisedT>(); p.Reject(ex); return p; }

        /// <summary>Resolves with every value, in order, once all have resolved; rejects with the first rejection.</summary>
        public static IPromise<IEnumerable<PromisedT>> All(params IPromise<PromisedT>[] promises)
        {
            var p = new Promise<IEnumerable<PromisedT>>();
            var results = new PromisedT[promises.Length];
            int remaining = promises.Length;
            if (remaining == 0) p.Resolve(results);
            // RSG's All accepts any IPromise<PromisedT>, but this stub casts each one to its own
            // Promise<PromisedT>, so a promise of another type makes All throw
            // InvalidCastException.
            for (int i = 0; i < promises.Length; i++)
            {
                int index = i;
                ((Promise<PromisedT>)promises[i]).Watch(v =>
                {
                    results[index] = v;
                    if (--remaining == 0 && p.state == PromiseState.Pending) p.Resolve(results);
                }, e => { if (p.state == PromiseState.Pending) p.Reject(e); });
            }
            return p;
        }
    }

    public class Promise : IPromise
    {
        readonly Promise<bool> inner = new Promise<bool>();
        public void Resolve() { inner.Resolve(true); }
        public void Reject(Exception ex) { inner.Reject(ex); }
        public IPromise Then(Action onResolved) => inner.Then(v => onResolved());
        public IPromise Catch(Action<Exception> onRejected) { var p = new Promise(); inner.Watch(v => p.Resolve(), e => { try { onRejected(e); } catch (Exception e2) { p.Reject(e2); return; } p.Resolve(); }); return p; }
        public static IPromise Resolved() { var p = new Promise(); p.Resolve(); return p; }
    }
}
