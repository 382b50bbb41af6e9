namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	//	This implementation installs sequences and classes for partitioned
	//	execution of sequences.		
	class NamespaceDoc
	{

	}	// class NamespaceDoc
}
