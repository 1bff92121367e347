/*
 * Generates position assignment candidates from tags, starting at a date, then assigns a given
 * array of candidates.
 */
using System;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ServiceModel
{
    public interface ICustomPositionAssignmentService
    {
        void Assign(AssignmentPositionCandidate[] candidates);
        AssignmentPositionCandidate[] GenerateCandidates(TagExt[] tags, DateTime from);
    }
}
