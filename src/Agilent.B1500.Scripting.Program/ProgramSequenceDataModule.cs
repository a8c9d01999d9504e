/*
 * Data module for program sequences that adds only a parameterless constructor to DataModule.
 */
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
    public class ProgramSequenceDataModule : DataModule
    {
        public ProgramSequenceDataModule() { }
    }
}
