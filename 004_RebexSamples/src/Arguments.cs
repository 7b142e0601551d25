using System;

namespace Rebex.Samples
{
    // Represents the validated command-line arguments
    public class Arguments
    {
        // An option that specifies that an existing file should be overwritten
        private const string OverwriteOption = "overwrite";

        private Operation _operation;
        private string _sourceFile;
        private string _destinationFile;
        private string _password;
        private bool _overwrite;

        // The operation to execute
        public Operation Operation
        {
            get { return _operation; }
            private set { _operation = value; }
        }

        // The path to the file to encrypt or decrypt
        public string SourceFile
        {
            get { return _sourceFile; }
            private set { _sourceFile = value; }
        }

        // The path to the target file 
        public string DestinationFile
        {
            get { return _destinationFile; }
            private set { _destinationFile = value; }
        }

        // The password used to encrypt or decrypt the target file
        public string Password
        {
            get { return _password; }
            private set { _password = value; }
        }

        // Specifies whether an existing file should be overwritten by the operation
        public bool Overwrite
        {
            get { return _overwrite; }
            private set { _overwrite = value; }
        }

        // Creates an instance of the Arguments class from the provided
        // command-line arguments. An exception is thrown when the provided
        // arguments don't have all required values or when they don't
        // pass the validation.
        public Arguments(string[] args)
        {
            // The minimal number of arguments
            const int MinArgsCount = 4;

            // The maximal number of arguments
            const int MaxArgsCount = 5;

            // Check the total number of arguments
            if (args.Length < MinArgsCount || args.Length > MaxArgsCount)
            {
                // Four arguments are required. Only the fifth one, the overwrite option, may be
                // left out.
                throw new SampleException("Invalid number of arguments.");
            }

            // Parse the operation
            try
            {
                // Matching ignores case, so "ENCRYPT" also works. An unknown name or a number that
                // is no member raises ArgumentException, which is rewrapped so that Main shows the
                // usage help.
                this.Operation = (Operation)Enum.Parse(typeof(Operation), args[0], true);
                if (!Enum.IsDefined(typeof(Operation), this.Operation))
                {
                    throw new ArgumentException();
                }
            }
            catch (ArgumentException)
            {
                throw new SampleException(string.Format("Unknown operation specified: {0}", args[0]));
            }

            // Parse the remaining arguments
            this.SourceFile = args[1];
            // The positions are fixed: source, destination, then password. No other check is made
            // on these values here.
            this.DestinationFile = args[2];
            this.Password = args[3];

            // Parse the option
            if (args.Length == MaxArgsCount)
            {
                // Only a fifth argument can turn on overwriting. Any other fifth word is rejected
                // rather than ignored.
                if (args[4].Equals(OverwriteOption, StringComparison.OrdinalIgnoreCase))
                {
                    this.Overwrite = true;
                }
                else
                {
                    throw new SampleException(string.Format("Unknown option specified: {0}", args[4]));
                }
            }
        }
    }
}
