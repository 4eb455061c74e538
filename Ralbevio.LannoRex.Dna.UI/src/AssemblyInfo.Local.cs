using System.Windows;
