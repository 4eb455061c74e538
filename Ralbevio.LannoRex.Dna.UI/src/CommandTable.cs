/*
 * Decides whether commands can run and runs them through per-command handler pairs registered in a
 * table, gated by optional global pre-checks that may veto any registered command. The tunneler
 * offers the same interface: it asks its child scope first and falls back to its root scope unless
 * the child marks the command as final. Its Process methods copy the result into WPF routed-event
 * arguments. Both classes raise a static event after an execute attempt, with a null sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna;

namespace Ralbevio.LannoRex.Dna.UI {
	public class CommandTable : IInterfaceScope {
		/// <summary>
		/// Keyed by command; because AddCommand uses Dictionary.Add, registering the same command
		/// twice throws ArgumentException.
		/// </summary>
		private Dictionary<ICommand, HandlerSet> mTable;
		/// <summary>
		/// Left null until the first global callback is added, so null means no pre-checks run.
		/// </summary>
		private List<CommandCallback> mPreCanExecuteCallbackTable;
		private List<CommandCallback> mPreExecuteCallbackTable;
		
		/// <summary>
		/// Commands listed here stop the tunneler from passing them on to its root scope.
		/// </summary>
		private HashSet<ICommand> mFinalCommandSet;

		public CommandTable() {
			mTable = new Dictionary<ICommand, HandlerSet>();
			mFinalCommandSet = new HashSet<ICommand>();
		}
        
        public IEnumerable<ICommand> HandledCommands {
            get { return mTable.Keys; }
        }
		
		public void AddGlobalCanExecuteCallback( CommandCallback callback ) {
			if( callback == null ) {
				throw new ArgumentNullException( "callback" );
			}
			
			if( mPreCanExecuteCallbackTable == null ) {
				mPreCanExecuteCallbackTable = new List<CommandCallback>();
			}
			
			mPreCanExecuteCallbackTable.Add( callback );
		}
		
		public void AddGlobalExecuteCallback( CommandCallback callback ) {
			if( callback == null ) {
				throw new ArgumentNullException( "callback" );
			}
			
			if( mPreExecuteCallbackTable == null ) {
				mPreExecuteCallbackTable = new List<CommandCallback>();
			}
			
			mPreExecuteCallbackTable.Add( callback );
		}
		
		public void AddCommand( ICommand command, CommandCallback canExecuteCallback, CommandCallback executeCallback ) {
			AddCommand( command, canExecuteCallback, executeCallback, false );
		}
		
		/// <summary>
		/// The handler pair is stored before the final flag is recorded, so if the table insert
		/// throws on a duplicate, the flag is never set.
		/// </summary>
		public void AddCommand( ICommand command, CommandCallback canExecuteCallback, CommandCallback executeCallback, bool isFinalHandler ) {
			if( command == null ) {
				throw new ArgumentNullException( "command" );
			}
			
			if( canExecuteCallback == null ) {
				throw new ArgumentNullException( "canExecuteCallback" );
			}
			
			if( executeCallback == null ) {
				throw new ArgumentNullException( "executeCallback" );
			}
			
			mTable.Add( command, new HandlerSet( canExecuteCallback, executeCallback ) );
			
			if( isFinalHandler ) {
				mFinalCommandSet.Add( command );
			}
		}

		/// <summary>
		/// An unregistered command returns false without running any global pre-check; registered
		/// ones run the pre-checks in the order they were added, and the first false wins.
		/// </summary>
		public bool CanExecuteCommand( ICommand command, object parameter ) {
			if( command == null ) {
				throw new ArgumentNullException( "command" );
			}
			
			HandlerSet handlerSet;
			
			if( mTable.TryGetValue( command, out handlerSet ) ) {
				if( mPreCanExecuteCallbackTable != null ) {
					foreach( CommandCallback callback in mPreCanExecuteCallbackTable ) {
						if( !callback( command, parameter ) ) {
							return false;
						}
					}
				}
				
				return handlerSet.CanExecute( command, parameter );
			}
			
			return false;
		}
		
		public bool ExecuteCommand( ICommand command, object parameter ) {
			if( command == null ) {
				throw new ArgumentNullException( "command" );
			}
			
			HandlerSet handlerSet;
			
			if( mTable.TryGetValue( command, out handlerSet ) ) {
				if( mPreExecuteCallbackTable != null ) {
					foreach( CommandCallback callback in mPreExecuteCallbackTable ) {
						if( !callback( command, parameter ) ) {
							return false;
						}
					}
				}
				
				// The finally block raises the event even when the handler throws, but not when a
				// pre-check vetoes the command or it is unregistered.
				try {
					return handlerSet.Execute( command, parameter );
				}
				finally {
					OnCommandExecuted( new CommandEventArgs( command, parameter ) );
				}
			}
			
			return false;
		}
		
		public bool IsFinalInterfaceScope( ICommand command ) {
			return mFinalCommandSet.Contains( command );
		}

		private struct HandlerSet {
			public CommandCallback CanExecute;
			public CommandCallback Execute;

			public HandlerSet( CommandCallback canExecute, CommandCallback execute ) {
				CanExecute = canExecute;
				Execute = execute;
			}
		}
		
		/// <summary>
		/// Static, so one subscription hears executions from every table instance.
		/// </summary>
		internal static event EventHandler<CommandEventArgs> CommandExecuted;
		
		private static void OnCommandExecuted( CommandEventArgs e ) {
			EventHandler<CommandEventArgs> handler = CommandExecuted;
			
			if( handler != null ) {
				handler( null, e );
			}
		}
    }

	internal class CommandTunneler : IInterfaceScope {
		private IInterfaceScope mChildScope;
		private IInterfaceScope mRootScope;
		
		internal static event EventHandler<CommandEventArgs> CommandExecuted;
		
		private static void OnCommandExecuted( CommandEventArgs e ) {
			EventHandler<CommandEventArgs> handler = CommandExecuted;
			
			if( handler != null ) {
				handler( null, e );
			}
		}

		public CommandTunneler( IInterfaceScope childScope, IInterfaceScope rootScope ) {
			mChildScope = childScope;
			mRootScope = rootScope;
		}

		public bool CanExecuteCommand( ICommand command, object parameter ) {
			if( command == null ) {
				throw new ArgumentNullException( "command" );
			}

			// The child answers first; a child returning false for a command it marks final hides
			// the root, e.g. child false and final gives false without asking the root.
			if( mChildScope != null ) {
				if( mChildScope.CanExecuteCommand( command, parameter ) ) {
					return true;
				}

				if( mChildScope.IsFinalInterfaceScope( command ) ) {
					return false;
				}
			}

			return mRootScope != null && mRootScope.CanExecuteCommand( command, parameter );
		}

		public void ProcessCanExecute( CanExecuteRoutedEventArgs e ) {
			if( e == null ) {
				throw new ArgumentNullException( "e" );
			}

			// Handled is set only on true, so a false result leaves the WPF event free to keep
			// routing to other bindings.
			e.CanExecute = CanExecuteCommand( e.Command, e.Parameter );

			if( e.CanExecute ) {
				e.Handled = true;
			}
		}

		public bool ExecuteCommand( ICommand command, object parameter ) {
			if( command == null ) {
				throw new ArgumentNullException( "command" );
			}

			// The event is raised on every call, including when neither scope knows the command.
			try {
				if( mChildScope != null ) {
					// A final command counts as handled even if the child's handler returned
					// false, e.g. false or final gives true, so the root never runs it.
					if( mChildScope.ExecuteCommand( command, parameter ) || mChildScope.IsFinalInterfaceScope( command ) ) {
						return true;
					}
				}

				return mRootScope != null && ( mRootScope.ExecuteCommand( command, parameter ) || mRootScope.IsFinalInterfaceScope( command ) );
			}
			finally {
				OnCommandExecuted( new CommandEventArgs( command, parameter ) );
			}
		}
		
		public void ProcessExecute( ExecutedRoutedEventArgs e ) {
			if( e == null ) {
				throw new ArgumentNullException( "e" );
			}
			
			if( ExecuteCommand( e.Command, e.Parameter ) ) {
				e.Handled = true;
			}
		}

		/// <summary>
		/// True if either scope marks the command final; a null scope counts as not final.
		/// </summary>
		public bool IsFinalInterfaceScope( ICommand command ) {
			return( mChildScope != null && mChildScope.IsFinalInterfaceScope( command ) ) || ( mRootScope != null && mRootScope.IsFinalInterfaceScope( command ) );
		}
	}
	
}
