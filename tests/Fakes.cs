/*
 * Supplies the shared test doubles: a scriptable updater facade, a provider that hands it out and
 * a clock frozen at one value. It also builds the bases parameters and update arguments that the
 * tests pass in.
 */
using System;
using Enterprise.Common;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;
using Xunit;

// The marker-file tests change the program's directory, which every other test reads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.UpdaterFacade.Tests
{
    internal sealed class FakeUpdaterFacade : IUpdaterFacade
    {
        /// <summary>
        /// Tests replace this delegate to pick the engine's codes, to throw or to block. By default
        /// both codes are zero and no actions are requested.
        /// </summary>
        public Func<UpdateParameters, UpdaterResult> OnUpdate { get; set; } = _ => new UpdaterResult(0, 0, new string[0]);

        /// <summary>
        /// Counted before the delegate runs, so a throwing delegate is still counted. Tests assert
        /// zero to show the engine was never reached.
        /// </summary>
        public int UpdateCalls { get; private set; }

        public UpdaterResult Update(UpdateParameters updateParameters)
        {
            UpdateCalls++;
            return OnUpdate(updateParameters);
        }

        public void CancelUpdate()
        {
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
        }

        public int GetProgressPercentage() => 0;
    }

    /// <summary>
    /// Hands out the facade it holds; a bases provider throws when it is asked for.
    /// </summary>
    internal sealed class FakeUpdaterFacadeProvider : IUpdaterFacadeProvider
    {
        /// <summary>
        /// Settable so a test can hand out a facade it has already scripted.
        /// </summary>
        public IUpdaterFacade Facade { get; set; } = new FakeUpdaterFacade();

        public IBasesInformationProvider CreateBasesInformationProvider(BasesInstructionSet usedInstructionSet) =>
            throw new InvalidOperationException("no bases provider");

        /// <summary>
        /// Ignores the serial number and the instruction set.
        /// </summary>
        public IUpdaterFacade GetInitializedUpdater(string licenseSerialNumber, BasesInstructionSet usedInstructionSet) => Facade;
    }

    internal sealed class FixedTimeProvider : ICurrentTimeProvider
    {
        public static readonly DateTime Now = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// Always returns the same Now, so tests can compare a date with it by value.
        /// </summary>
        public DateTime GetCurrentLocalTime() => Now;
    }

    internal static class TestData
    {
        /// <summary>
        /// The folder, the components "av" and "ids" and X64 are the values the round-trip test
        /// checks.
        /// </summary>
        public static BasesParametersWithInstructionSet BasesParameters(bool isRetranslationMode = false) =>
            new BasesParametersWithInstructionSet("bases", isRetranslationMode, false, new[] { "av", "ids" }, BasesInstructionSet.X64);

        /// <summary>
        /// Uses a user-specified file source, a timeout of 30 and proxy use, which later appear in
        /// round trips and reports.
        /// </summary>
        public static UpdateServiceArguments Arguments(bool isRetranslationMode = false) =>
            new UpdateServiceArguments(UpdateSource.CreateUserSpecifiedUpdateSource("file:///source"), BasesParameters(isRetranslationMode),
                new ConnectionSettings { ConnectionTimeout = 30, UseProxy = true }, "SERIAL-1");
    }
}
