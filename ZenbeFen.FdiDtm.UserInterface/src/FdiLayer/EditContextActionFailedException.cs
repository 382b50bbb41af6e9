/*
 * Builds an exception whose text lists the parameters that failed during an edit-context action,
 * sorted into two groups. One group holds parameters with status Good_PostActionFailed, which the
 * text reports as failed or aborted post-write actions. The other holds every other status except
 * Ok. Message gives a short label-and-status list with a fixed English heading for the post-write
 * group, while DetailedMessage formats each entry through AppendParameter and localizes that
 * heading. Subclasses supply only the Action heading, and both texts are built on first read and
 * then cached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer.Extensions;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    internal abstract class EditContextActionFailedException : Exception
    {
        /// <summary>
        /// The sequence is stored as given and enumerated only when a message is first built, so
        /// its contents at that moment decide the text.
        /// </summary>
        private readonly IEnumerable<FailedParameter> _FailedParameters;

        private readonly Lazy<string> _Message;
        public override string Message
        {
            get { return _Message.Value; }
        }

        private readonly Lazy<string> _DetailedMessage;
        public string DetailedMessage
        {
            get { return _DetailedMessage.Value; }
        }

        /// <summary>
        /// Heading placed before the list of command failures; it is left out entirely when every
        /// failure is of the post-write kind.
        /// </summary>
        protected abstract string Action { get; }

        public EditContextActionFailedException(IEnumerable<FailedParameter> failedParameters, ILocalizer alize)
        {
            _FailedParameters = failedParameters;

            // Building the text lazily means the abstract Action is read only after the derived
            // constructor has finished. A subclass that sets its heading in its own constructor
            // body, as RevertFailedException does, would otherwise be read before that assignment.
            _Message = new Lazy<string>(() =>
                                        {
                                            string postWriteActionFailedParameters = string.Empty;
                                            string commandFailedParameters = string.Empty;
                                            foreach (var p in _FailedParameters)
                                            {
                                    
                                                // Parameters with status Ok match neither branch and
                                                // appear in neither list.
                                                if (p.StatusCode == Fdi.DeviceAccess.StatusCode.Good_PostActionFailed)
                                                {
                                                    postWriteActionFailedParameters += p.Label + Environment.NewLine;
                                                    continue;
                                                }
                                                else if (p.StatusCode != Fdi.DeviceAccess.StatusCode.Ok)
                                                {
                                                    // Example: a parameter labelled "Gain" with status S
                                                    // adds the line "Gain (S) " followed by a newline.
                                                    commandFailedParameters += string.Format("{0} ({1}) {2}", p.Label, p.StatusCode, Environment.NewLine);
                                                    continue;
                                                }

                                            }

                                            string message = string.Empty;
                                            // With no command failures the Action heading is
                                            // skipped; with no failures of either kind the message
                                            // is an empty string.
                                            if (commandFailedParameters != string.Empty)
                                            {
                                                message = Action + ": \n\n" + commandFailedParameters;
                                            }

                                            if (postWriteActionFailedParameters != string.Empty)
                                            {
                                                message += "\nPost-write action for some parameters are failed or aborted:\n\n";
                                                message += postWriteActionFailedParameters;
                                            }

                                            return message;
                                        });

            _DetailedMessage = new Lazy<string>(() =>
            {
                StringBuilder postWriteActionFailedParameters = new StringBuilder();
                StringBuilder commandFailedParameters = new StringBuilder();
                foreach (var p in _FailedParameters)
                {

                    if (p.StatusCode == Fdi.DeviceAccess.StatusCode.Good_PostActionFailed)
                    {
                        postWriteActionFailedParameters.AppendParameter(p, alize);
                        continue;
                    }
                    else if (p.StatusCode != Fdi.DeviceAccess.StatusCode.Ok)
                    {
                        commandFailedParameters.AppendParameter(p, alize);
                        continue;
                    }

                }

                StringBuilder message = new StringBuilder();
                string failedParams = commandFailedParameters.ToString();
                string failedPostActions = postWriteActionFailedParameters.ToString();

                if (failedParams != string.Empty)
                {
                    message.Append(Action);
                    message.Append(":");
                    message.Append(Environment.NewLine);
                    message.Append(Environment.NewLine);
                    message.Append(failedParams);

                    // The extra newline separates the two sections only when both are present.
                    if (failedPostActions != string.Empty)
                        message.Append(Environment.NewLine);
                }

                if (failedPostActions != string.Empty)
                {
                    // Unlike the short Message, this heading goes through the localizer.
                    message.Append(alize.Loc("Post-write action for some parameters are failed or aborted"));
                    message.Append(":");
                    message.Append(Environment.NewLine);
                    message.Append(Environment.NewLine);
                    message.Append(failedPostActions);
                }

                return message.ToString();
            });
        }

        /// <summary>
        /// Returns the short Message, not DetailedMessage, so callers that want per-parameter
        /// detail must read DetailedMessage directly.
        /// </summary>
        public override string ToString() { return Message; }
    }
}
