/*
 * Exposes the Previous exception, letting a chain of exceptions be walked.
 */
namespace Progress.Common.Exception;

using System;

public interface IChainableException
{
    System.Exception Previous { get; }
}
