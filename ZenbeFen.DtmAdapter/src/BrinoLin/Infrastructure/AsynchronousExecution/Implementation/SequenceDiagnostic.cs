/*
 * Produces text dumps of the sequence chains held in a shared execution-context table, keyed by
 * request identifier. GetSequenceStacks takes a snapshot of that table and keeps only contexts
 * that are no context's parent. It sorts their identifiers and renders each chain by walking from
 * that context up through its parents. The class also creates and exposes the
 * AutomaticSequenceBreakpoints instance, handing it the same table.
 */
using System;
using System.Text;
using System.Collections;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	internal sealed class SequenceDiagnostic: DtmAdapterServiceComponent
	{
		static Type s_MyType = typeof(SequenceDiagnostic);
		private Hashtable			_ExecutionContexts = null;
		/// <summary>
		/// Built over the same context table in the constructor and exposed unchanged through the
		/// AutomaticBreakpoints property.
		/// </summary>
		private AutomaticSequenceBreakpoints _AutomaticBreakpoints;

		#region Constructor
		internal SequenceDiagnostic(IDtmAdapterEnvironment env, Hashtable executionContexts): base(env)
		{
			// A null table is rejected, because both stack dumps and breakpoint deactivation
			// enumerate it.
			DbC.RequireParameterNotNull (this, executionContexts);
			_ExecutionContexts = executionContexts;

			_AutomaticBreakpoints = new AutomaticSequenceBreakpoints(executionContexts);
		}	// ctor
		#endregion Constructor


		#region Handling of Automatic Breakpoints
		//	Automatic sequence logging is by default DISABLED until the DTM GUI
		//	sends a message to the Diagnosis that automatic logging shell start.
		public AutomaticSequenceBreakpoints AutomaticBreakpoints
		{
			get
			{
				return _AutomaticBreakpoints;
			}
		}	// AutomaticBreakpoints
		#endregion Handling of Automatic Breakpoints


		#region	public Methods

		/// <summary>
		/// Writes one line per context and recurses into the parent, so the output runs from the
		/// given context up to its outermost ancestor. A disposed context yields a short line and
		/// ends the chain there, because its function and parent are not read.
		/// </summary>
		public string GetSequenceStackInfo(SequenceContext context)
		{
			string detailsResult = string.Empty;
			int requestId = context.RequestIdentifier;
			int executionPosition = context.ExecutionPosition;
			// For example, request 12 gives "Id: 12, <state>,\t " before the details are added.
			string myResult = "Id: " + requestId.ToString() + ", " + context.ExecutionState.ToString ()+ ",\t ";
			if (context.IsDisposed())
			{
				detailsResult = "Disposed context: " + myResult;
			}
			else
			{
				string scriptName = context.ContextInformation.SequenceFunction.Target.ToString();
				string functionName = context.ContextInformation.SequenceFunction.Method.Name.ToString();
				myResult = myResult + " Yield(" + executionPosition.ToString() + "), "  + context.ToString (true);
				string	parentResult = "";
				if (!context.IsDisposed() && (context.ContextInformation.ParentSequenceContext!=null))
				{
					parentResult = GetSequenceStackInfo (context.ContextInformation.ParentSequenceContext);
				}
				detailsResult = myResult + "\r\n"+ parentResult;
			}

			return detailsResult;
		}	//	GetSequenceContextDetails


		/// <summary>
		/// Returns the rendered stacks and sets sequencesCount to the number of contexts in the
		/// snapshot.
		/// </summary>
		public string GetSequenceStacks (out int sequencesCount)
		{
			// All counting and walking below uses this snapshot, so changes to the live table
			// cannot disturb the enumeration.
			Hashtable	executionContexts =(Hashtable)_ExecutionContexts.Clone();
			SequenceContext		topContext;
			//	It is necessary to get top level contexts first ...
			Hashtable	topLevels=(Hashtable)executionContexts.Clone();

			foreach (DictionaryEntry entry in executionContexts)
			{
				topContext=(SequenceContext)entry.Value;
	
				// Every ancestor reached from any context is removed, which leaves only contexts
				// that are no one's parent. For example, with 5 (parent 3), 3 and 7, the loop
				// removes 3 and keeps {5, 7}. Walking stops at a disposed ancestor.
				while (!topContext.IsDisposed() && (topContext.ContextInformation.ParentSequenceContext!=null))
				{
					topContext = topContext.ContextInformation.ParentSequenceContext;
					if (topLevels.Contains (topContext.RequestIdentifier))
					{
						topLevels.Remove (topContext.RequestIdentifier);
					}
				}
			}

			ArrayList			identifierList= new ArrayList();
			foreach (Int32 identifier in topLevels.Keys)
			{
				identifierList.Add(identifier);
			}
			identifierList.Sort();

			String				currResult="";
			StringBuilder		result= new StringBuilder();

			// For the example above, this prints "Sequences: 3 in 2 stacks".
			result.AppendFormat ("Sequences: {0} in {1} stacks{2}", executionContexts.Count, topLevels.Count, Environment.NewLine); 

			// Identifiers are sorted ascending and printed highest first. Each stack is labelled
			// with its sorted index, so 7 prints as Stack-1 before 5 as Stack-0.
			for (Int32 i = identifierList.Count-1; i >= 0; i--)
			{
				int				requestIdentifier = (Int32)identifierList[i];
				SequenceContext		curr = (SequenceContext) topLevels [requestIdentifier];
				currResult = GetSequenceStackInfo(curr);
				result.AppendFormat("{2}Sequence Stack-{0}{2}{1}", i, currResult, Environment.NewLine);
			}

			sequencesCount = executionContexts.Count;
			return result.ToString();
		}	//	GetSequenceStacks()

		/// <summary>
		/// Convenience overload that discards the sequence count.
		/// </summary>
		public string GetSequenceStacks ()
		{
			int			dummy;
			return GetSequenceStacks(out dummy);
		}	//	GetSequenceStacks()


		public void LogSequenceStacks ()
		{
			LogSequenceStacks(false);
		}	//	LogSequenceStacks ()

		public void LogSequenceStacks (bool isFatalEror)
		{
			// A fatal call logs whatever the configured level. Otherwise the Info level must be
			// enabled for this component's logger.
			if (isFatalEror || Log.IsEnabledFor.Info (this.Logger))
			{
				string		result = string.Empty;
				if (isFatalEror)
				{
					Log.Fatal (s_MyType, result);
				}
				else
				{
					Log.Info (s_MyType, result);
				}
			}	//	if (Log.IsInfoEnabled())
			return;
		}	//	LogSequenceStacks()
		#endregion
	}	//	SequenceDiagnostic
}
