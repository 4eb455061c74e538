/*
 * Lets listeners receive an AutocorrectTable's TableChanged event through WPF's weak event
 * pattern, so a table does not keep its listeners alive. AddListener and RemoveListener go through
 * the single manager that CurrentManager creates and registers on first use. The base class calls
 * StartListening when a source gets its first listener and StopListening when it loses its last.
 * Each raised event reaches the listeners' ReceiveWeakEvent along with this manager's type.
 */
namespace Ralbevio.LannoRex.Dna.UI {
  using System.Windows;

  class AutocorrectTableChangedEventManager : WeakEventManager {
    private static AutocorrectTableChangedEventManager CurrentManager {
      get {
        System.Type managerType = typeof(AutocorrectTableChangedEventManager);
        AutocorrectTableChangedEventManager manager = GetCurrentManager(managerType) as AutocorrectTableChangedEventManager;

        if(manager == null) {
          manager = new AutocorrectTableChangedEventManager();
          SetCurrentManager(managerType, manager);
        }
        return manager;
      }
    }

    public static void AddListener(AutocorrectTable source, IWeakEventListener listener) {
      CurrentManager.ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(AutocorrectTable source, IWeakEventListener listener) {
      CurrentManager.ProtectedRemoveListener(source, listener);
    }

    protected override void StartListening(object source) {
      ((AutocorrectTable)source).TableChanged += OnAutocorrectTableChanged;
    }

    protected override void StopListening(object source) {
      ((AutocorrectTable)source).TableChanged -= OnAutocorrectTableChanged;
    }

    private void OnAutocorrectTableChanged(object sender, AutocorrectTableChangedEventArgs e) {
      DeliverEvent(sender, e);
    }
  }
}
