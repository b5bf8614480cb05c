using System;
using System.Collections.Generic;
using PeldaRa;
using PeldaRa.Input;

namespace GESCOMProcessing.Core.Processing
{
    public abstract partial class ProcessDocument
    {
        /// <summary>
        /// Set by Process; GESCOMProcess reads it right after each call to decide what to do with
        /// the file.
        /// </summary>
        public GESCOMEnum.ErrorMessage ErrorMsg;

        public List<Index> Indexes;

        /// <summary>Loads what the processor recognises documents by; false when there is nothing.</summary>
        public abstract bool Init();

        /// <summary>Processes one queued document and sets ErrorMsg.</summary>
        public abstract void Process(FileInputEventArgs fileInputEventArgs);
    }
}
