using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// A snapshot taken at construction: the submitted messages are copied into an array, so later
    /// changes to the source do not affect these values.
    /// </summary>
    internal class MessageForwarderContext : IMessageForwarderContext
    {
        #region Properties

        public uint IntendationLevel { get; private set; }

        public ISubmittedMessage MessageForwarderRoot { get; private set; }

        public ISubmittedMessage CurrentNode { get; private set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the MessageForwarderContext class.
        /// </summary>
        /// <param name="submittedMessages">The submitted messages which are part of the context.</param>
        /// <param name="currentNode">The current context parent message.</param>
        public MessageForwarderContext(IEnumerable<ISubmittedMessage> submittedMessages, ISubmittedMessage currentNode)
        {
            ISubmittedMessage[] stack = submittedMessages.ToArray();
            uint parentMessageModified = (currentNode == null ? 0u : 1u);
            // One level per stacked message, plus one when a current node exists; e.g. two stacked
            // messages and a current node give 3.
            IntendationLevel = (uint) stack.Length + parentMessageModified;
            // The last element is taken as the root, so callers must pass the sequence with the
            // root last; an empty sequence gives null here.
            MessageForwarderRoot = stack.LastOrDefault();
            CurrentNode = currentNode;

            //This means we copied the messaging context without any root message or parent context:
            if (MessageForwarderRoot == null)
            {
                // If the stack is empty and currentNode is null as well, the root stays null.
                MessageForwarderRoot = CurrentNode;
            }
        }
    }
}
