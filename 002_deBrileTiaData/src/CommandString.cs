/*
 * Represents a command made of fixed SQL text. The text is stored once, returned by ToString and
 * copied into the provider command's CommandText when that command is prepared.
 */
namespace de.BrileTia.Data
{
    using System.Data.Common;

    public sealed class CommandString : Command
    {
        public CommandString(string command)
        {
            Command = command;
        }

        public string Command { get; }

        public override string ToString()
        {
            return Command;
        }

        protected override void OnPrepareDBCommand(DbCommand command)
        {
            command.CommandText = Command;
        }
    }
}
