/*
 * Defines an exception hierarchy rooted in MCMngUtilException, whose subclasses differ only by
 * type, and ToReleaseString renders any chain of them as text made of type names alone.
 */
using System;

namespace Sony.MemoryCardManagementUtility.MSZ.MSZAccess {

	public class MCMngUtilException : Exception {
		
		public MCMngUtilException() {}
		public MCMngUtilException(string message) : base(message) {}
		public MCMngUtilException(string message, Exception inner) : base(message, inner) {}

        /// <summary>
        /// Recurses while each inner exception derives from MCMngUtilException, and stops at the
        /// first one that doesn't. For example, MCMngUtilException wrapping MCMngUtilException
        /// wrapping IOException yields "MCMngUtilException [MCMngUtilException [IOException]]".
        /// Messages never appear.
        /// </summary>
        public virtual string ToReleaseString() {
            return this.InnerException == null 
                 ? this.GetType().Name
                 : (this.InnerException as MCMngUtilException) == null
                 ? string.Format("{0} [{1}]", this.GetType().Name, this.InnerException.GetType().Name)
                 : string.Format("{0} [{1}]", this.GetType().Name, (this.InnerException as MCMngUtilException).ToReleaseString());
        }
    }

    /// <summary>
    /// Each subclass has only a parameterless constructor, so its InnerException stays null and
    /// ToReleaseString returns just the class name.
    /// </summary>
    public class PasswordExpireException : MCMngUtilException {
		public PasswordExpireException() {}
	}

	public class PasswordUnmatchException : MCMngUtilException {
		public PasswordUnmatchException() {}
	}

	public class MSZDriveAccessException : MCMngUtilException {
		public MSZDriveAccessException() {}
	}

    public class MSZCommandFialException : MCMngUtilException {
        public MSZCommandFialException() { }
    }

    public class UnknownException : MCMngUtilException {
        public UnknownException() { }
    }

}
