namespace Rebex.Samples
{
	/// <summary>
	/// Parser for program arguments.
	/// </summary>
	class Arguments
	{
		string _zipArchivePath;
		string _targetPath = ".";


		/// <summary>
		/// Initializes new instance of the <see cref="Arguments"/> class.
		/// </summary>
		/// <param name="args">Command-line arguments to be parsed.</param>
		public Arguments(string[] args)
		{
			if (args.Length == 0)
			{
                throw new SampleException("Archive name is missing.");
			}

            if (args.Length > 2)
            {
                throw new SampleException("Too many arguments.");
            }

            this._zipArchivePath = args[0];
			if (args.Length == 2)
			{
                this._targetPath = args[1]; 
			}
        }

		public string ZipArchivePath									{ get { return this._zipArchivePath; } }
		public string TargetPath										{ get { return this._targetPath; } }
	}
}
